/*
 * Supplies helper types for the preview provider: a translation lookup that loads its language on
 * first use, a struct of per-control rendering settings with defaults, and a wrapper that pairs a
 * control definition with its own property set. Translation reads a Language object out of an
 * export file the first time it is needed. It then builds a message dictionary from that language
 * and falls back to Context.GetTranslation when no language could be loaded. AttributeValues has
 * to be given its defaults through Initialize, since a fresh struct has only zero, false and null
 * fields.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;

using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.Genexus.Common.Services;
using Jalnora.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.Preview.StaticMaps;
using System;
using System.Collections.Generic;
using System.Xml;
using Jalnora.Genexus.Common.Parts;

namespace LanviRa.Utils.Preview
{
    public partial class LanviRaPreviewProvider
    {
        /// <summary>
        /// Resolves message text through one referenced language, loading the language and its
        /// translation table only when first asked for.
        /// </summary>
        private class Translation
        {
            private readonly KBModel Model;
            private LanguageReference m_languageReference;
            private bool m_languageLoaded;
            private Language m_language;
            public ImportExport.Xpz ExportFile;
            private Jalnora.Genexus.Common.Objects.Language Language
            {
                get
                {
                    if (!m_languageLoaded)
                    {
                        // The flag is set before ExportFile is checked, so if ExportFile is still
                        // null on the first access, Language stays null for the life of this
                        // object even if ExportFile is assigned later.
                        m_languageLoaded = true;
                        if (ExportFile != null)
                        {
                            // The object is found by the reference's name and key type; a null
                            // result also leaves m_language null, which sends GetTranslation to
                            // the Context fallback.
                            XmlNode objectXml = ExportFile.GetObjectXml(m_languageReference.ObjName, m_languageReference.ObjKey.Type);
                            if (objectXml != null)
                            {
                                m_language = new Language(Model);
                                ImportExport.ImportInObject(objectXml.OuterXml, ImportExport.DefaultImportOptions, m_language);
                            }
                        }
                    }
                    return m_language;
                }
            }
            public Translation(LanguageReference languageReference, KBModel model)
            {
                Model = model;
                m_languageReference = languageReference;
            }
            public string GetTranslation(string message)
            {
                // Reading Language here is what triggers the one-time load, so Translations is
                // only reached once a language object exists.
                if (Language != null)
                {
                    return Translate(message);
                }
                return Context.GetTranslation(message);
            }
            private string Translate(string message)
            {
                // A message with no entry is returned unchanged, so for example "Save" with no
                // translation comes back as "Save".
                if (Translations.ContainsKey(message))
                {
                    return Translations[message];
                }
                return message;
            }
            private Dictionary<string, string> m_translations;
            private Dictionary<string, string> Translations
            {
                get
                {
                    if (m_translations == null)
                    {
                        m_translations = new Dictionary<string, string>();
                        // The indexer assignment is used rather than Add, so if a message appears
                        // twice the later translation replaces the earlier one instead of
                        // throwing.
                        foreach (Jalnora.Genexus.Common.Parts.Translation translation in Language.LNGStructure.Translations)
                        {
                            m_translations[translation.Message] = translation.TranslatedMsg;
                        }
                    }
                    return m_translations;
                }
            }
        }
        /// <summary>
        /// Holds the settings gathered for rendering one control; as a struct it is copied on
        /// assignment, so changes to a copy do not reach the original.
        /// </summary>
        public struct AttributeValues
        {
            public string controlName;
            public eDBType itemDatatype;
            public int itemPrecision;
            public int itemScale;
            public int itemRows;
            public int itemColumns;
            public string itemClass;
            public string itemContainerClass;
            public bool itemAutoResize;
            public int itemWidth;
            public string itemWidthUnit;
            public ControlType_Enum controlInput;
            public CT_GXTXVAL_type controlValues;
            public int itemHeightInLines;
            public string itemStyle;
            public CaptionPosition captionPosition;
            public string captionClass;
            public string captionExpression;
            public bool captionIsHtml;
            public string cellSpacing;
            public string cellPadding;
            public string onClickEvent;
            public string semanticContent;
            public bool readOnlyProp;
            public int columnsXS;
            public int columnsSM;
            public int columnsMD;
            public int columnsLG;
            public string defaultDescription;
            public bool Visible;
            /// <summary>
            /// Resets every field except the four columns fields, which are set only for a
            /// gxFreeStyle node; for other node names they keep whatever value they already had,
            /// which is 0 on a fresh struct.
            /// </summary>
            public void Initialize(string nodeName)
            {
                controlName = null;
                itemDatatype = eDBType.VARCHAR;
                itemPrecision = 0;
                itemScale = 0;
                itemRows = 1;
                itemColumns = 10;
                itemClass = string.Empty;
                itemContainerClass = string.Empty;
                itemAutoResize = true;
                itemWidth = 0;
                itemWidthUnit = string.Empty;
                controlInput = ControlType_Enum.EDIT;
                controlValues = new CT_GXTXVAL_type();
                itemHeightInLines = 0;
                itemStyle = null;
                captionPosition = CaptionPosition.Left;
                captionClass = string.Empty;
                captionExpression = string.Empty;
                captionIsHtml = false;
                cellSpacing = null;
                cellPadding = null;
                onClickEvent = null;
                semanticContent = null;
                // Controls start out read-only until a caller changes this field.
                readOnlyProp = true;
                defaultDescription = string.Empty;
                Visible = true;
                if (nodeName == "gxFreeStyle")
                {
                    columnsXS = 1;
                    columnsSM = 1;
                    columnsMD = 1;
                    columnsLG = 1;
                }
                else if (nodeName == "gxGrid")
                {
                    cellSpacing = "2";
                    cellPadding = "1";
                }
            }
        }
        /// <summary>
        /// Adapts a control definition to the user control interfaces, giving each wrapper its own
        /// new property set.
        /// </summary>
        private class WebControl : Jalnora.Genexus.Common.Parts.WebForm.IWebUserControl, Jalnora.Genexus.Common.Parts.WebForm.IUserControlInfo
        {
            private readonly ControlDefinition sv;
            private readonly PropertiesObject sw;
            public WebControl(ControlDefinition controlDefinition)
            {
                sv = controlDefinition;
                // This reads Definition, which returns sv, so sv must be assigned on the line
                // above before the property set can be built from its definition.
                sw = new PropertiesObject(Definition.GetPropertiesDefinition());
            }
            public ControlDefinition Definition
            {
                get
                {
                    return sv;
                }
            }
            public PropertiesObject Properties
            {
                get
                {
                    return sw;
                }
            }
        }
    }
}
