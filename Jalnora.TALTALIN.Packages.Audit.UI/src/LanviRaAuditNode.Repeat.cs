/*
 * Exposes the static K2BAudit Settings.Instance as a virtual node's data and declines to offer a
 * context menu. The class holds no fields of its own. Both members are overrides, so the base
 * VirtualNode is what calls them.
 */
using Jalnora.Architecture.UI.Framework.Packages;
using System;
using Jalnora.Architecture.Common.Descriptors;
using System.Windows.Forms;
using Jalnora.Common.Properties;
using Jalnora.Common.Images;
using Jalnora.Common.Services;
using Jalnora.Common.Persistence;
using Jalnora.Architecture.Common.Description;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Explorer;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Forms;
using Jalnora.Architecture.UI.Framework.Ide;
using Jalnora.Architecture.Common.Csdl;
using Jalnora.Architecture.Common.Sql;
using Jalnora.Architecture.Common.Collections.Navigation;
using Jalnora.Architecture.Common.Collections.Visitors;
using Jalnora.Architecture.UI.Framework.Objects.Properties;
using Jalnora.Architecture.Common.Proxy;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.FrameworkDE.Files;
using Jalnora.Architecture.Common.Helpers.Search;
using Jalnora.Architecture.UI.Framework.Search;
using Jalnora.Architecture.UI.Framework.ModelExplorer.Nodes;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.TALTALIN.Packages.Audit.UI.ServiceDesigner;
using Jalnora.TALTALIN.Packages.Audit.UI.Managers;
using Jalnora.Genexus.Common.Parts.Rules;
using Jalnora.Genexus.Common.Parts.SD;
using Jalnora.TALTALIN.Packages.Audit.Services;
using Jalnora.Architecture.UI.Framework.ModelExplorer.Tasks;
using Process = System.Diagnostics.Process;
using System.Diagnostics;
using LanviRa.Utils.UI.Forms;
using Jalnora.TALTALIN.Packages.Audit.Managers;
using LanviRa.Utils.Audit.UI;
using LanviRa.Utils.Audit.UI.Tasks;
using LanviRa.Utils.Audit;
using LanviRa.Utils.UI.Tasks.OfflineInitialization;
using LanviRa.Utils.UI.Config;

namespace Jalnora.TALTALIN.Packages.Audit.UI
{
    /// <summary>
    /// Both overrides are stateless, so every instance reports the same Data and the same
    /// context-menu answer.
    /// </summary>
    public class LanviRaAuditNode : VirtualNode
    {
        /// <summary>
        /// The value is read from Settings.Instance on each get rather than cached, so callers see
        /// whatever that property returns at the time of access.
        /// </summary>
        public override object Data
        {
            get { return Jalnora.K2BAudit.Entities.Settings.Instance; }
        }

        /// <summary>
        /// C# requires both out parameters to be assigned before any return, so they get empty
        /// values: Guid.Empty for package and null for key. The method returns false in every case.
        /// </summary>
        public override bool GetContextMenu(out Guid package, out string key)
        {
            package = Guid.Empty;
            key = null;

            return false;
        }
    }
}
