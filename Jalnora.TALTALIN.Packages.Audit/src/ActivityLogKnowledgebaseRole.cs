/*
 * Activity-log role of a knowledgebase; AllRoles (3) equals Logged (1) bitwise-or Analyzer (2).
 */
using System.ComponentModel;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public enum ActivityLogKnowledgebaseRole
	{
		None = 0,
		Logged = 1,
		Analyzer = 2,
		[Description("All roles")]
		AllRoles = 3
	}
}
