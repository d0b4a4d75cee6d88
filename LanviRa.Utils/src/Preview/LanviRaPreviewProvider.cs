/*
 * Keeps the state behind an HTML preview of a knowledge-base object: the page template and a
 * static-maps file loaded lazily from PreviewDirectory, the resolved style, CSS and theme palette,
 * a set of named sample components, and a cloned snapshot of the object's web form. Most setters
 * that affect the rendered output call InvalidateCachedHtml, and several raise OnStyleChanged or
 * SampleObjectChanged so listeners can refresh. A provider can hand some state to another instance
 * through SampleProvider: ExportFile writes are forwarded there, and the translator is copied when
 * it is assigned. The constructor points SampleProvider at the instance itself and builds both
 * dictionaries before anything else reads them.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.UI.Framework.Bindings;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Common.Types;
using Jalnora.PackageModel.Core.Management;
using Jalnora.Common.Services;
using Jalnora.Common;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Security;
using Jalnora.Common.Language;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Parts.SD;
using Jalnora.Packages.Patterns;
using Jalnora.Architecture.BL.Framework.Services;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;
using ImportExport;
using Jalnora.Architecture.UI.Framework.LinkResolution;
using Jalnora.Architecture.UI.Framework.Packaging;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;
using LanviRa.Utils.Preview.StaticMaps;

namespace LanviRa.Utils.Preview
{
    public partial class LanviRaPreviewProvider
    {
        /// <summary>
        /// Joined to file names by plain concatenation, as in PreviewDirectory + "template.html",
        /// so it has to end with a path separator.
        /// </summary>
        public static readonly string PreviewDirectory;

        public const string GeneralComponentCode = "General";
        public const string SubWWComponentCode = "SubWW";

        public const string NoResultsFoundText = "There are no objects to show.";

        public const string PreviewImageSample = "K2BT_PreviewImageSample";

        public static readonly List<QualifiedName> RequiredUserControls = new List<QualifiedName>();

        protected readonly KBModel Model;

        /// <summary>
        /// Filled on the first read of Template and kept for the lifetime of this instance, so
        /// later edits to template.html on disk are not picked up.
        /// </summary>
        private string m_template;
        public string Template
        {
            get
            {
                if (m_template == null)
                    m_template = (string)File.ReadAllText(PreviewDirectory + "template.html");
                return m_template;
            }
        }

        /// <summary>
        /// Static, so every provider shares the one deserialized copy once any instance has read
        /// PreviewStaticMaps.
        /// </summary>
        static LanviRa.Utils.Preview.StaticMaps.PreviewStaticMaps m_PreviewStaticMaps;

        public static LanviRa.Utils.Preview.StaticMaps.PreviewStaticMaps PreviewStaticMaps
        {
            get
            {
                if (m_PreviewStaticMaps == null)
                {
                    using (TextReader reader = new StreamReader(PreviewDirectory + Constants.previewStaticMapsFile))
                    {
                        XmlSerializer deserializer = new XmlSerializer(typeof(LanviRa.Utils.Preview.StaticMaps.PreviewStaticMaps));
                        m_PreviewStaticMaps = deserializer.Deserialize(reader) as LanviRa.Utils.Preview.StaticMaps.PreviewStaticMaps;
                    }
                }
                return m_PreviewStaticMaps;
            }
        }

        ImportExport.Xpz exportFile;

        public ImportExport.Xpz ExportFile
        {
            get
            {
                return exportFile;
            }
            set
            {
                // When SampleProvider is another instance, the value is stored only there and this
                // instance's own exportFile field is left unchanged. The getter still returns the
                // local field.
                if (SampleProvider != this)
                {
                    SampleProvider.ExportFile = value;
                }
                else
                {
                    exportFile = value;
                }
            }
        }

        public event Action OnInstanceChanged;

        public void InstanceChanged()
        {
            // Copying the delegate first means a handler that unsubscribes between the null check
            // and the call cannot cause a null invocation.
            var handler = OnInstanceChanged;
            if (handler == null)
                return;

            handler();
        }

        LanviRaPreviewProvider sampleProvider;

        public LanviRaPreviewProvider SampleProvider
        {
            get
            {
                return sampleProvider;
            }
            set
            {
                // The value must not be null, because a null value fails the != this test and is
                // then dereferenced. For another provider, this instance's translator is pushed to
                // it so both translate the same way.
                sampleProvider = value;
                if (value != this)
                    value.CurrentTranslator = CurrentTranslator;
            }
        }

        public LanviRaPreviewProvider(KBModel model)
        {
            // Runs first so SampleProvider is never null afterwards. Since the value is this, no
            // translator is copied, and ExportFile writes are stored locally until another
            // provider is assigned.
            SampleProvider = this;

            m_sampleComponents = new Dictionary<string, WebPanel>();
            // Keyed by a pair of strings. Created here so the field is ready before any lookup.
            m_ImagePathsCache = new Dictionary<ValueTuple<string, string>, string>();

            EnableSampleComponents = true;

            Model = model;

            // Installs the user controls the preview needs only when the check reports that they
            // are missing.
            if (!AreRequiredUserControlsInstalled)
                InstallRequiredUserControls();
        }

        public LanviRaPreviewProvider(KBObject kbobject) : this(kbobject.Model)
        {
            // Runs after the model constructor, so the PreviewObject setter sees initialized
            // dictionaries and a set Model when it snapshots the web form and invalidates the
            // HTML.
            PreviewObject = kbobject;
        }

        Jalnora.Architecture.Common.Objects.KBObject m_previewObject;

        public Jalnora.Architecture.Common.Objects.KBObject PreviewObject
        {
            get
            {
                return m_previewObject;
            }
            set
            {
                // The comparison only skips a redundant assignment. The web form snapshot and the
                // HTML invalidation below run on every set, even when the same object is assigned
                // again.
                if (m_previewObject != value)
                    m_previewObject = value;
                WebFormDocumentChanged();
                InvalidateCachedHtml();
            }
        }

        string m_colorVariant;

        public string ColorVariant
        {
            get
            {
                // A null local value falls back to the design-system default, so the getter only
                // returns null if that default is null too.
                return m_colorVariant ?? DesignSystemOptions.Definitions.ColorVariant;
            }
            set
            {
                m_colorVariant = value;
            }
        }

        System.Xml.XmlDocument m_originalWebFormDocument;

        public void WebFormDocumentChanged()
        {
            WebFormPart webFormPart = WebFormPart;
            // Goes through the OriginalWebFormDocument setter, which stores a clone, so later
            // edits to the live Source do not change the snapshot.
            OriginalWebFormDocument = webFormPart == null ? null : webFormPart.Source;
        }

        void WebFormDocument_NodeChanged(object sender, System.Xml.XmlNodeChangedEventArgs e)
        {
            InvalidateCachedHtml();
        }

        public void RestoreOriginalWebForm()
        {
            // Clones the snapshot again so it stays intact for repeated restores. Both WebFormPart
            // and the snapshot must be non-null here.
            WebFormPart.Source = (System.Xml.XmlDocument)OriginalWebFormDocument.Clone();
            // The restored document is a new object, so the NodeChanged handler is attached to it
            // here so that edits to it invalidate the cached HTML.
            WebFormPart.Source.NodeChanged += new XmlNodeChangedEventHandler(this.WebFormDocument_NodeChanged);
        }

        public System.Xml.XmlDocument OriginalWebFormDocument
        {
            get
            {
                return m_originalWebFormDocument;
            }
            set
            {
                // Stores a clone rather than the caller's document, and stores null as null.
                m_originalWebFormDocument = (XmlDocument)(value == null ? null : value.Clone());
            }
        }

        CSS m_css;

        public CSS CSS
        {
            get
            {
                // Built once from whatever StyleObject is current at the first read. Assigning
                // StyleObject later does not rebuild it.
                if (m_css == null)
                    m_css = new CSS(StyleObject);
                return m_css;
            }
        }

        public event Action OnStyleChanged;

        Jalnora.Architecture.Common.Objects.KBObject m_styleKBObject;

        public Jalnora.Architecture.Common.Objects.KBObject StyleKBObject
        {
            get
            {
                // GetStyleKBObject runs on every read, so reading this property has side effects.
                // When the result differs from the stored one, the cached HTML is invalidated, the
                // new object is stored, and OnStyleChanged is raised.
                Jalnora.Architecture.Common.Objects.KBObject newObject = GetStyleKBObject();
                if (newObject != m_styleKBObject)
                {
                    InvalidateCachedHtml();
                    m_styleKBObject = newObject;
                    Action handler = OnStyleChanged;
                    if (handler != null)
                        handler();
                }
                return m_styleKBObject;
            }
        }

        StyleObject m_styleObject;

        public StyleObject StyleObject
        {
            get
            {
                // The first read goes through StyleKBObject, which can itself raise OnStyleChanged
                // while the stored style object is still null.
                if (m_styleObject == null)
                    m_styleObject = new StyleObject(StyleKBObject);
                return m_styleObject;
            }
            set
            {
                // Assigning a style object raises OnStyleChanged every time, even when the same
                // instance is assigned again.
                m_styleObject = value;
                Action handler = OnStyleChanged;
                if (handler != null)
                    handler();
            }
        }

        public string StyleQualifiedName
        {
            get
            {
                return StyleObject.KBObject.ToString();
            }
        }

        public string ThemeColorPaletteQualifiedName
        {
            get
            {
                // A Theme resolves its palette only through its ThemeClass property and the
                // model's attributes, and yields null if either lookup fails. Only non-theme
                // styles fall through to the static maps.
                Theme styleAsTheme = StyleKBObject as Theme;
                if (styleAsTheme != null)
                {
                    KBObjectReference themeColorPaletteAttriReference = Properties.ThemeClass.ThemeClasses.Get(styleAsTheme);
                    if (themeColorPaletteAttriReference != null)
                    {
                        object themeColorPaletteAttriReference1 = Model.Attributes.TryGet(themeColorPaletteAttriReference);
                        if (themeColorPaletteAttriReference1 != null)
                        {
                            return themeColorPaletteAttriReference1.ToString();
                        }
                    }
                    return null;
                }
                // Looks up the style's qualified name in the theme section of the static maps. If
                // there is no entry, or the entry is not a ThemeStaticMap, the result is null.
                LanviRa.Utils.Preview.StaticMaps.ThemeStaticMap themeStaticMap = PreviewStaticMaps.FindByQualifiedName(LanviRa.Utils.Preview.StaticMaps.PreviewStaticMaps.ObjectType.theme, StyleQualifiedName) as LanviRa.Utils.Preview.StaticMaps.ThemeStaticMap;
                if (themeStaticMap == null)
                {
                    return null;
                }
                return themeStaticMap.ColorPalette;
            }
        }

        public event EventHandler SampleObjectChanged;

        WebPanel m_objectInContentPlaceHolder;

        public WebPanel ObjectInContentPlaceHolder {
            get
            {
                return m_objectInContentPlaceHolder;
            }
            set
            {
                // Only a real change invalidates the HTML and raises SampleObjectChanged, with
                // this provider as the sender.
                if (m_objectInContentPlaceHolder != value)
                {
                    m_objectInContentPlaceHolder = value;
                    InvalidateCachedHtml();
                    EventHandler handler = SampleObjectChanged;
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                }
            }
        }

        public static bool HasComponentByCode(IEnumerable<ValueTuple<string, WebPanel>> SampleComponents, string code, out ValueTuple<string, WebPanel> component)
        {
            // When nothing matches, FirstOrDefault returns the default tuple (null, null). For
            // example, looking up "General" in [("SubWW", wp)] returns false with both items null.
            if (SampleComponents != null)
                component = SampleComponents.FirstOrDefault(x => x.Item1 == code);
            else
                component = new ValueTuple<string, WebPanel>(null, null);

            // A match is recognised only by a non-null code, so an entry whose code is null always
            // counts as not found.
            return component.Item1 != null;
        }

        public bool HasComponentByCode(string code, out ValueTuple<string, WebPanel> component)
        {
            return HasComponentByCode(SampleComponents, code, out component);
        }

        /// <summary>
        /// Enumerated lazily over the live dictionary, so adding or removing components while
        /// iterating throws InvalidOperationException.
        /// </summary>
        public IEnumerable<ValueTuple<string, WebPanel>> SampleComponents
        {
            get
            {
                foreach (KeyValuePair<string, WebPanel> samplePair in m_sampleComponents)
                {
                    yield return new ValueTuple<string, WebPanel>(samplePair.Key, samplePair.Value);
                }
            }
        }

        public void AddSampleComponent(string controlName, WebPanel webPanel)
        {
            // Uses the indexer, so a name that is already present is replaced instead of raising a
            // duplicate-key error.
            m_sampleComponents[controlName] = webPanel;
        }

        public void ClearSampleComponents()
        {
            m_sampleComponents.Clear();
        }

        public void RemoveSampleComponent(string controlName)
        {
            // Removing a name that is not present does nothing.
            if (m_sampleComponents.ContainsKey(controlName))
            {
                m_sampleComponents.Remove(controlName);
            }
        }

        Dictionary<string, WebPanel> m_sampleComponents;

        /// <summary>
        /// Public field, set to true by the constructor.
        /// </summary>
        public bool EnableSampleComponents;

        private bool m_themeColorPaletteLoaded = false;
        private ColorPalette m_themeColorPalette;

        PreviewColorPalette m_PreviewColorPalette;

        string m_previewHtml;

        Translation m_currentTranslator;

        /// <summary>
        /// Controls in Jalnora.Genexus.Common.Controls that should not be made visible
        /// </summary>

        public static readonly HashSet<string> HiddenControls = new HashSet<string> {
                          "Tab"
                        , "Separator"
                        , "Line"
                        , "Rectangle"
                        , "Ellipse"
                        , "Image"
                        ,  "Sparkline"
                        ,  "Map"
                        ,  "ResourceViewer"
                        ,  "PaymentButton"
                        ,  "GridItemsDragAndDrop"
                        ,  "GroupLevel"};


        public const string UpdateStandardEvent = "E_Update";
        public const string DeleteStandardEvent = "E_Delete";
        public const string UpdateStandardEventF = "DoUpdate";
        public const string DeleteStandardEventF = "DoDelete";
        public const string DisplayStandardEvent = "DoDisplay";

        /// <summary>
        /// Maps action names to the Do* event names. The E_ constants are not used here; they are
        /// keys of EventToImageMap.
        /// </summary>
        public static readonly Dictionary<string, string> ActionToEvent = new Dictionary<string, string>
        {
            ["DisplayAction"] = DisplayStandardEvent,
            ["UpdateAction"] = UpdateStandardEventF,
            ["DeleteAction"] = DeleteStandardEventF
        };

        /// <summary>
        /// Maps event names to toolbar image names. An event missing from this map has no entry
        /// here, so indexing it would throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, string> EventToImageMap = new Dictionary<string, string>
        {
            ["E_Select"] = "toolbar_addnew_xpm",
            ["E_First"] = "toolbar_first_xpm",
            ["E_Previous"] = "toolbar_previous_xpm",
            ["E_Next"] = "toolbar_next_xpm",
            ["E_Last"] = "toolbar_last_xpm",
            [UpdateStandardEvent] = "toolbar_save_xpm",
            [DeleteStandardEvent] = "toolbar_delete_xpm",
            ["E_Help"] = "toolbar_help_xpm",
            ["E_Close"] = "toolbar_cancel_xpm",
        };

        /// <summary>
        /// Keyed by a pair of strings and created in the constructor.
        /// </summary>
        private Dictionary<ValueTuple<String, String>, String> m_ImagePathsCache;
    }
}
