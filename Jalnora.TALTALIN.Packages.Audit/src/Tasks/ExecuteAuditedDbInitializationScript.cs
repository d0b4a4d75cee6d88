/*
 * Logs the property's display name with the required boolean Value, stores Value in the
 * ExecuteAuditedDbInitializationScriptProperty instance, and then returns TALTALINOutput.Success.
 */
#pragma warning disable 1591

namespace Jalnora.TALTALIN.Packages.Audit.Tasks
{
	using Jalnora.Architecture.Common.Objects;
	using LanviRa.Utils;
	using Microsoft.Build.Framework;

	public class ExecuteAuditedDbInitializationScript : global::LanviRa.Utils.Task
	{
		[Required]
		public bool Value { get; set; }

		public override	bool Execute(KBModel designModel)
		{
			TALTALINOutput.Message(string.Format("{0}:{1}", ExecuteAuditedDbInitializationScriptProperty.Instance.DisplayName, this.Value));
			ExecuteAuditedDbInitializationScriptProperty.Instance.SetValue(Value);

			return TALTALINOutput.Success;
		}
	}
}

#pragma warning restore 1591
