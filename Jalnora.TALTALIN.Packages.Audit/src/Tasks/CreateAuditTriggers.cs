/*
 * Runs ReorganizeAudit.Do on the design model, with null as the second argument, inside a named
 * output section and returns that call's result.
 */
#pragma warning disable 1591

namespace Jalnora.TALTALIN.Packages.Audit.Tasks
{
	using Jalnora.Architecture.Common.Objects;
	using LanviRa.Utils;
	using Microsoft.Build.Framework;

	public class CreateAuditTriggers : global::LanviRa.Utils.Task
	{
		public override bool							Execute(KBModel designModel)
		{
			TALTALINOutput.StartNestedSection("Create audit triggers");
			bool result = ReorganizeAudit.Do(designModel, null);
			TALTALINOutput.EndSection();

			return result;
		}
	}
}

#pragma warning restore 1591
