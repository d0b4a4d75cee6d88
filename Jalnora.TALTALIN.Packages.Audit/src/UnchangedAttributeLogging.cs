/*
 * How unchanged attributes are logged; CurrentValue is 0 and so the default.
 */
namespace Jalnora.TALTALIN.Packages.Audit
{
	public enum UnchangedAttributeLogging
	{ 
		CurrentValue = 0, 
		NoValue = 1 
	}
}
