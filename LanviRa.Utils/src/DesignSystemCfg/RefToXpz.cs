/*
 * Names a KB object by Name and type guid and resolves it, importing it from the XPZ when the
 * model lacks it. XmlInclude registers Image and WebLayout so XmlSerializer can read and write
 * them through this base type.
 */
using System;
using System.Xml.Serialization;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Storage;
using Jalnora.Core.CachedModel;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;
using WK = Jalnora.Architecture.Common.Storage.WellKnown;
using Jalnora.Common.Services;
using Jalnora.Architecture.Common.Storage.Implementations.VersionControl;
using Connector;
using System.IO.Compression;


namespace LanviRa.Utils.DesignSystemCfg
{
	/// <summary>
	/// Configurations can reference objects in the KB or in external XPz files.
	/// This abstract class manages the common parts.
	/// </summary>
	[XmlInclude(typeof(Image))]
	[XmlInclude(typeof(WebLayout))]
	public abstract class RefToXpz
	{
		[XmlAttribute("name")]
		public string Name;
		private readonly Guid type;

		/// <summary>
		/// XmlSerializer needs this parameterless constructor; it leaves type at its default.
		/// </summary>
		public RefToXpz()
		{ }

		public RefToXpz(Guid guid)
			: this()
		{
			this.type = guid;
		}

		public override string ToString()
		{
			return this.Name;
		}

		public virtual KBObject Get(KBModel model)
		{
			return Get(model, this.type, this.Name);
		}

		public static KBObject Get(KBModel model, Guid type, string Name)
		{
			// An object already in the model wins; the XPZ is read only when the lookup returns
			// null.
			KBObject ob = KBObject.Get(model, type, new QualifiedName(Name));
			if (ob == null)
			{
				// The empty object is created first so the import has a target to fill with the
				// XPZ's XML for this name and type.
				ob = KBObjectUtils.New<KBObject>(model, new QualifiedName(Name), type);
				string objXml = DesignSystemCfg.Xpz.GetObjectXml(Name, type).OuterXml;
				ImportExport.ImportInObject(objXml, ImportExport.DefaultImportOptions, ob);
			}
			return ob;
		}
	}
}
