/*
 * Yields the paths of up to two package files under the install directory, one for each group of
 * required model objects that is not fully present. The first file is listed when any object of
 * the first array is missing. The second is considered only when the knowledge base role is
 * Audited, and is listed when any of the four data views is missing.
 */
using System.Linq;
using System.IO;
using System.Collections.Generic;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;

using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public class ExternalHelpers
	{
		/// <summary>
		/// All four must already exist in the model; one missing entry is enough to list the
		/// entity-tab file.
		/// </summary>
		static readonly ObjectDefinition[] AuditEntityTabObjects = new ObjectDefinition[] {
			new ObjectDefinition("K2BAuditGetAttributeIdFromGUID"),
			new ObjectDefinition("K2BAuditGetEntityIdFromTrnName"),

			new ObjectDefinition("K2BAuditAnalyzer.HAuditQueryAttributeComponent", ObjClass.WebPanel),
            new ObjectDefinition("K2BAuditHistory", ObjClass.WebPanel),
		};

		static readonly ObjectDefinition[] DataViewsToAnalyzer_EntityTabsObjects = new ObjectDefinition[]
		{
			new ObjectDefinition("AuditUserDataView", ObjClass.DataView),
			new ObjectDefinition("AuditEntryDetailDataView", ObjClass.DataView),
			new ObjectDefinition("AuditEntryDataView", ObjClass.DataView),
			new ObjectDefinition("AuditTenantDataView", ObjClass.DataView),
		};

		/// <summary>
		/// As an iterator it checks nothing until enumerated, and every new enumeration re-runs the
		/// existence checks against the current model.
		/// </summary>
		public static IEnumerable<string> TALTALINAuditEntityTabExports()
		{
			string xpzName;
			if (!AuditEntityTabObjects.All(od => KBObjectUtils.ObjectExists(Context.Model, od.TypeGuid, od.QualifiedName, false)))
			{
				xpzName = Path.Combine(Context.InstallDirectory, @"Packages\LanviRa\Audit", "K2BAuditEntityTab.xpz");
				yield return xpzName;
			}

			// For any other role the second group is never checked, so at most one path is
			// returned.
			if (KnowledgeBaseRoleProperty.GetValue() == AuditKnowledgebaseRole.Audited)
			{
				if (!DataViewsToAnalyzer_EntityTabsObjects.All(od => KBObjectUtils.ObjectExists(Context.Model, od.TypeGuid, od.QualifiedName, false)))
				{
					xpzName = Path.Combine(Context.InstallDirectory, @"Packages\LanviRa\Audit", "DataViewsToAnalyzer-EntityTab.xpz");
					yield return xpzName;
				}
			}

		}

	}
}
