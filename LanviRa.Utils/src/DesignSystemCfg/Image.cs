/*
 * XML-serializable reference to an image object in the knowledge base model, with an optional
 * description stored as an attribute.
 */
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;


using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Packages.Patterns.Objects;
using System.IO.Compression;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Fx;


namespace LanviRa.Utils.DesignSystemCfg
{
	public class Image: RefToXpz
	{
		[XmlAttribute("description")]
		public string Description;

		/// <summary>
		/// Passes the GUID of the image object type to the base reference, so lookups target image
		/// objects.
		/// </summary>
		public Image() : base(typeof(Jalnora.Genexus.Common.Objects.Image).GUID)
		{
		}
		/// <summary>
		/// Casts the base lookup with as, so it yields null, rather than throwing, when the object
		/// found is not an image or nothing is found.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.Image Get(KBModel model)
		{
			return base.Get(model) as Jalnora.Genexus.Common.Objects.Image;
		}

	}
}
