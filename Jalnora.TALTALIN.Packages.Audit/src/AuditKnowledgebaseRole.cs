/*
 * Audit role of a knowledgebase; AllRoles (3) equals Audited (1) bitwise-or Analyzer (2).
 */
using System.ComponentModel;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public enum AuditKnowledgebaseRole 
	{ 
		None = 0, 
		Audited = 1, 
		Analyzer = 2,
		[Description("All roles")]
		AllRoles = 3
	}
}
