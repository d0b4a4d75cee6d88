/*
 * Model-explorer node that exposes the shared Settings.Instance as its data and offers no context
 * menu.
 */
using System;
using Jalnora.Architecture.UI.Framework.ModelExplorer.Nodes;
using Jalnora.TALTALINAudit.Entities;

namespace Jalnora.TALTALIN.Packages.Audit.UI
{
    public class LanviRaAuditNode : VirtualNode
    {
        public override object Data
        {
            get { return Settings.Instance; }
        }

        /// <summary>
        /// Returning false with an empty package and a null key signals that no menu exists.
        /// </summary>
        public override bool GetContextMenu(out System.Guid package, out string key)
        {
            package = System.Guid.Empty;
            key = null;
            return false;
        }
    }
}
