/*
 * SQL Server version bands numbered from 1, so a default 0 value matches neither band.
 */
namespace Jalnora.TALTALIN.Packages.Audit
{
	public enum SQLServerVersions
	{
		V14AndEarlier = 1,
		V16AndLater = 2
	}
}
