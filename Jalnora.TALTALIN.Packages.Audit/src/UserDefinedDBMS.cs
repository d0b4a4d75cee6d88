/*
 * Supplies the audit package with a DBMS profile that produces no engine-specific SQL. It returns
 * null for the after-connect procedure and current-time expressions, empty quote delimiters and an
 * empty trigger statement, while still naming new and old row values by suffix.
 */
using Jalnora.Genexus.Common.Entities;
using static Jalnora.TALTALIN.Packages.Audit.TALTALINAuditHelpers;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public class UserDefinedDBMS : AuditDBMS
	{
		#region Constructors

		public UserDefinedDBMS()
		{
		}
		#endregion Constructors

		#region Overridden properties

		public override ObjectDefinition AfterConnectProcedure
		{
			get
			{
				return null;
			}
		}

		public override string Name
		{
			get
			{
				return "Other";
			}
		}

		public override string Description
		{
			get
			{
				return "User defined DBMS";
			}
		}

		public override DbmsType DbmsType
		{
			get
			{
				return DbmsType.NONE;
			}
		}

		/// <summary>
		/// Identifiers are left unquoted, since both delimiters are empty strings.
		/// </summary>
		public override string QuoteStart
		{
			get
			{
				return "";
			}
		}

		public override string QuoteEnd
		{
			get
			{
				return "";
			}
		}

		public override string NowCode
		{
			get
			{
				return null;
			}
		}

		public override string NowCodeUTC
		{
			get
			{
				return null;
			}
		}

		#endregion  overridden properties

		#region Overridden Methods

		/// <summary>
		/// Appends a fixed suffix, so "Price" becomes "Price:NEW"; GetOldName mirrors this with
		/// ":OLD".
		/// </summary>
		public override string GetNewName(string name)
		{
			return name + ":NEW";
		}

		public override string GetOldName(string name)
		{
			return name + ":OLD";
		}

		public override string CreateTriggerStatement(string triggerName, Jalnora.Genexus.Common.Objects.Transaction transaction,
			Jalnora.Genexus.Common.Objects.Table table, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation,
			string condition, bool auditUnchangedUpdates, bool logUnchangedAttributes,
			AuditAttributeCollection auditAttributes)
		{
			// No trigger text is generated, whatever arguments are passed.
			return "";
		}

		#endregion  overridden methods
	}
}
