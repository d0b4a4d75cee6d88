/*
 * Audit procedure types numbered from 1, so a default 0 value matches neither name.
 */
namespace Jalnora.TALTALIN.Packages.Audit
{
	public enum AuditProcedureTypePropertyValues
	{ 
		Metadata = 1,
		Triggers = 2
	}
}
