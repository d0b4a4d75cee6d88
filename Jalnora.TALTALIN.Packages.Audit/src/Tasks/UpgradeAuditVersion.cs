/*
 * Hands the given model to Versioning.Upgrade.Do and returns its result, without opening an output
 * section.
 */
#pragma warning disable 1591

namespace Jalnora.TALTALIN.Packages.Audit.Tasks
{
	using Jalnora.Architecture.Common.Objects;
	using Microsoft.Build.Framework;
	using LanviRa.Utils;
	using Jalnora.TALTALIN.Packages.Audit.Versioning;

	public class UpgradeAuditVersion : LanviRa.Utils.Task
	{
		public override bool Execute(KBModel model)
		{
			return Jalnora.TALTALIN.Packages.Audit.Versioning.Upgrade.Do(model);
		}
	}
}

#pragma warning restore 1591
