/*
 * Turns the required Role text into an ActivityLogKnowledgebaseRole, logs it, and stores it
 * through ActivityLogKbRoleProperty.
 */
#pragma warning disable 1591

namespace Jalnora.TALTALIN.Packages.Audit.Tasks
{
	using System;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Services;
	using LanviRa.Utils;
	using Microsoft.Build.Framework;

	public class SetActivityLogKnowledgeBaseRole : global::LanviRa.Utils.Task
	{
		ActivityLogKnowledgebaseRole role;
		
		[Required]
		public string Role
		{
			// The getter returns the enum member's own name, so the logged text can differ in case
			// from the input.
			get { return this.role.ToString(); }
			// Parsing ignores case, so "x" and "X" give the same member; an unknown name makes
			// Enum.Parse throw on assignment.
			set { this.role =  (ActivityLogKnowledgebaseRole)Enum.Parse(typeof(ActivityLogKnowledgebaseRole), value, true); }
		}

		public override	bool Execute(KBModel designModel)
		{
			TALTALINOutput.Message("Set Activity Log Knowledge Base role to " + this.Role);
			ActivityLogKbRoleProperty.SetValue(role);

			return TALTALINOutput.Success;
		}
	}
}

#pragma warning restore 1591
