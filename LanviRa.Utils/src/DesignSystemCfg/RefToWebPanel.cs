/*
 * Names a web panel and resolves it through RefToXpz, which returns the model's object of that
 * name or imports it from the XPZ first.
 */
using System.Linq;
using System.Xml.Serialization;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Storage;
using Jalnora.Core.CachedModel;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;
using Connector;
using System.IO.Compression;

namespace LanviRa.Utils.DesignSystemCfg
{
	/// <summary>
	/// References a WebPanel that has to be taken from an XPZ file.
	/// </summary>
	public class RefToWebPanel
	{
		public readonly string Name;

		public RefToWebPanel(string name)
		{
			this.Name = name;
		}

		/// <summary>
		/// The as cast yields null if the resolved object is not a WebPanel.
		/// </summary>
		public WebPanel Get(KBModel model)
		{
			return RefToXpz.Get(model, ObjClass.WebPanel, Name) as WebPanel;
		}

	}
}
