using System.Linq;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// What the audit generates triggers for.
	/// </summary>
	public static class AuditGenerator
	{
		/// <summary>
		/// The number of audited transactions in the model; the licence check counts them.
		/// </summary>
		public static int TransactionsToAudit(KBModel model)
		{
			return ReorganizeAudit.GetAuditedTransactions(model).Count();
		}
	}
}
