/*
 * Live-record time zone choice; members take implicit values, so Server is 0 and the default.
 */
namespace Jalnora.TALTALIN.Packages.Audit
{
	public enum LiveRecordsTimeZones
	{
		Server,
		UTC
	}
}
