/*
 * Turns the required Role text into an AuditKnowledgebaseRole, logs it, and stores it through
 * KnowledgeBaseRoleProperty.
 */
#pragma warning disable 1591

namespace Jalnora.TALTALIN.Packages.Audit.Tasks
{
	using System;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Services;
	using LanviRa.Utils;
	using Microsoft.Build.Framework;

	public class SetAuditKnowledgeBaseRole : global::LanviRa.Utils.Task
	{
		AuditKnowledgebaseRole role;
		
		[Required]
		public string Role
		{
			get { return this.role.ToString(); }
			// Parsing ignores case; a name that is not a member makes Enum.Parse throw when Role
			// is assigned, not inside Execute.
			set { this.role =  (AuditKnowledgebaseRole)Enum.Parse(typeof(AuditKnowledgebaseRole), value, true); }
		}

		public override	bool Execute(KBModel designModel)
		{
			TALTALINOutput.Message("Set Audit Knowledge Base role to " + this.Role);
			KnowledgeBaseRoleProperty.SetValue(role);

			return TALTALINOutput.Success;
		}
	}
}

#pragma warning restore 1591
