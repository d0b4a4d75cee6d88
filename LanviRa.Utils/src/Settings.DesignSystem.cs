/*
 * Holds the state of the design system configuration wizard as an XML-serializable object: the
 * chosen theme, master page, color scheme, per-element master page properties, layout items and
 * sizable elements with their option values. Saved sizes arrive in SavedSizes. On first read,
 * SelectedSizes copies each saved option value into the element's lazily built CfgProperty and
 * turns them into a working list that later lookups and additions use. SavedValue tracks change
 * state through OldValue so items needing a save can be found. Unknown XML elements and attributes
 * found while reading are passed to DesignSystemCfg, which accepts or rejects them.
 */
using Jalnora.Architecture.BL.Framework;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using LanviRa.UIEditors;
using Jalnora.Common;
using Jayrock.Json;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using LanviRa.ActivityLogsItems;
namespace LanviRa.Utils
{
    public abstract partial class Settings
    {
        public class DesignSystemConfigurationWizard
        {
            [XmlAttribute("selectedThemeName")]
            public string SelectedThemeName;

            [XmlElement("actualThemeName")]
            public string ActualThemeName;

            [XmlElement("selectedMasterPageName")]
            public string SelectedMasterPageName;

            [XmlElement("selectedColorScheme")]
            public SelectedColorScheme ColorScheme;

            [XmlElement("selectedWebLayoutSetDescription")]
            public string SelectedWebLayoutSetDescription;

            /// <summary>
            /// These initializers come from the Defaults constants, so a value missing from the XML
            /// keeps its default.
            /// </summary>
            [XmlElement("setDefaultTheme")]
            public bool SetDefaultTheme = Defaults.SetDefaultTheme;

            [XmlElement("overwriteMasterPage")]
            public bool OverwriteMasterPage = Defaults.OverwriteMasterPage;

            [XmlElement("setDefaultMasterPage")]
            public bool SetDefaultMasterPage = Defaults.SetDefaultMasterPage;

            [XmlElement("outputMasterPageName")]
            public string OutputMasterPageName = Defaults.OutputMasterPageName;

            [XmlElement("outputMasterPageDescription")]
            public string OutputMasterPageDescription = Defaults.OutputMasterPageDescription;

            [XmlArrayItem("masterPageDefault")]
            [XmlArray("masterPageDefaults")]
            public List<MasterPageItemValue> MasterPageDefaults;

            [XmlArrayItem("layoutItem")]
            [XmlArray("layoutItems")]
            public List<LayoutItem> LayoutElements;

            /// <summary>
            /// Persisted form of the sizes; code works through SelectedSizes, which is built from
            /// this list on first access.
            /// </summary>
            [XmlArrayItem("sizableElement")]
            [XmlArray("sizableElements")]
            [Browsable(false)]
            public List<SizableElement> SavedSizes;
            /// <summary>
            /// Null until SelectedSizes is first read or assigned; RemoveSelectedSize and
            /// GetOrAddSizableElement work on this list directly.
            /// </summary>
            private List<SizableElement> m_SelectedSizes;

            /// <summary>
            /// Returns DesignSystem only when the style's object is a DesignSystem; a null style or
            /// any other object gives Theme, and Any is never returned here.
            /// </summary>
            static public AllowedStyles GetAllowedStyle(StyleObject StyleObject)
            {
                if (StyleObject?.KBObject is DesignSystem)
                {
                    return AllowedStyles.DesignSystem;
                }

                return AllowedStyles.Theme;
            }

            [XmlIgnore]
            public IEnumerable<SizableElement> SelectedSizes
            {
                set
                {
                    // Assigning always replaces the list: null gives an empty list, and duplicates
                    // are dropped by Distinct using SizableElement's Equals and GetHashCode.
                    m_SelectedSizes = new List<SizableElement>();
                    if (value != null)
                    {
                        m_SelectedSizes.AddRange(value.Distinct());
                    }
                }
                get
                {
                    // Lazy first read: each saved option value is pushed into the element's
                    // CfgProperty, which that getter creates on demand, before the working list is
                    // built.
                    if (m_SelectedSizes == null)
                    {
                        if (SavedSizes != null)
                        {
                            foreach (SizableElement element in SavedSizes)
                            {
                                foreach (SavedValue.OptionValue option in element.OptionValues)
                                {
                                    var optionValue = element.CfgProperty.GetOrAddOptionValue(option.OptionName, option.OptionValueName);
                                    // OldValue is copied along with Value, so the change state
                                    // seen through the CfgProperty matches what was saved.
                                    optionValue.OldValue = option.OldValue;
                                    optionValue.Value = option.Value;
                                    optionValue.CustomValue = option.CustomValue;
                                }
                            }
                        }
                        // Goes through the setter, so a null SavedSizes still leaves an empty list
                        // and later reads skip this branch.
                        this.SelectedSizes = this.SavedSizes;
                    }
                    return m_SelectedSizes;
                }
            }

            /// <summary>
            /// Expects the working list to exist already, that is, SelectedSizes has been read or
            /// assigned first.
            /// </summary>
            public void RemoveSelectedSize(SizableElement element)
            {
                this.m_SelectedSizes.Remove(element);
            }

            public SizableElement GetSizableElement(CssSelectorTypes selectorType, string selectorId, string variableId, CfgPropertyTypes type)
            {
                // Name and VariableId are compared ignoring case, while selector type and property
                // type must match exactly. Returns null when nothing matches.
                return this.SelectedSizes?.FirstOrDefault(x => string.Compare(x.VariableId, variableId, true) == 0 && x.SelectorType == selectorType && string.Compare(x.Name, selectorId, true) == 0 && x.Type == type);
            }

            public SizableElement GetOrAddSizableElement(CssSelectorTypes selectorType, string selectorId, string variableId, CfgPropertyTypes type)
            {
                // The lookup reads SelectedSizes, which initializes m_SelectedSizes, so the Add
                // below has a list to work with.
                SizableElement element = GetSizableElement(selectorType, selectorId, variableId, type);
                if (element == null)
                {
                    element = new SizableElement { Type = type, SelectorType = selectorType, Name = selectorId, VariableId = variableId };
                    this.m_SelectedSizes.Add(element);
                }
                return element;
            }

            public DesignSystemConfigurationWizard()
            {
                // Leaves every field at its initializer when no context is open or the model's
                // color scheme is still the default. The parameterless constructor also runs when
                // the object is created during deserialization.
                if (!Context.IsOpen)
                {
                    return;
                }
                if (ColorSchemeProperty.Instance.IsDefault(Context.Model))
                {
                    return;
                }
                // ColorScheme is a struct field, so these assignments change the stored value in
                // place.
                this.ColorScheme.Name = ColorSchemeProperty.Instance.GetValue(Context.Model);
                Dictionary<string, string> dict = LanviRa.Utils.PropertiesDefinition.ThemeColorsProperty.GetColors(Context.Model);
                if (dict != null)
                {
                    this.ColorScheme.ChangedColors = new List<HtmlColorMap>();
                    foreach (KeyValuePair<string, string> colorItem in dict)
                    {
                        this.ColorScheme.ChangedColors.Add(new HtmlColorMap(new SchemeColor { Name = colorItem.Key, readHtmlColorString = colorItem.Value }));
                    }
                }
                KBObjectReference value = ThemeProperty.Instance.GetValue(Context.ActiveVersion);
                this.ActualThemeName = value?.GetFullQualifiedName(Context.Model);
                // After the scheme name, colors and current theme have been copied in, the model's
                // color scheme is reset to its default, so a second construction returns early at
                // the check above.
                ColorSchemeProperty.Instance.Reset(Context.Model);
            }

            public class MasterPageItemValue
            {
                [XmlAttribute("element")]
                public string Name;

                [XmlAttribute("enabled")]
                public bool Enabled;

                /// <summary>
                /// Not serialized, and Clone does not copy it; both constructors leave it true.
                /// </summary>
                [XmlIgnore]
                public bool AllowedInStyle = true;

                [XmlArrayItem("property")]
                [XmlArray("properties")]
                public List<MasterPagePropertyValue> Properties;

                [Browsable(false)]
                public MasterPageItemValue()
                {
                    this.Properties = new List<MasterPagePropertyValue>();
                }

                public MasterPageItemValue(string name)
                {
                    this.Name = name;
                    this.Properties = new List<MasterPagePropertyValue>();
                    AllowedInStyle = true;
                }

                public MasterPageItemValue(string name, bool enabled) : this(name)
                {
                    this.Enabled = enabled;
                }

                public MasterPagePropertyValue GetPropertyByName(string controlName, string propertyName)
                {
                    // An exact match on both names is tried first. Failing that, a list with one
                    // entry that has no control name and the same property name adopts the given
                    // control: for example, (null, "Visible") becomes ("Header", "Visible") when
                    // asked for control "Header", and the entry is changed in place.
                    MasterPagePropertyValue castedProperty = this.Properties.Find(x => x.ControlName == controlName && x.PropertyName == propertyName);
                    if (castedProperty == null)
                    {
                        if (this.Properties.Count == 1)
                        {
                            if (this.Properties[0].ControlName == null && this.Properties[0].PropertyName == propertyName)
                            {
                                this.Properties[0].ControlName = controlName;
                                return this.Properties[0];
                            }
                        }
                    }
                    return castedProperty;
                }

                public string GetPropertyValue(string controlName, string propertyName)
                {
                    MasterPagePropertyValue pageProperty = GetPropertyByName(controlName, propertyName);

                    return pageProperty?.Value;
                }

                public void SetPropertyValue(string controlName, string propertyName, string value)
                {
                    // Finds or adds the entry, so a call always leaves exactly one matching
                    // property holding the new value.
                    var propertyValue = GetPropertyByName(controlName, propertyName);
                    if (propertyValue == null)
                    {
                        propertyValue = new MasterPagePropertyValue() { ControlName = controlName, PropertyName = propertyName };
                        this.Properties.Add(propertyValue);
                    }
                    propertyValue.Value = value;
                }

                public MasterPageItemValue Clone()
                {
                    MasterPageItemValue clonedItem;

                    // Copies Name, Enabled and each property entry as new objects, so editing the
                    // clone does not touch the original list.
                    clonedItem = new MasterPageItemValue(this.Name, this.Enabled);

                    foreach (MasterPagePropertyValue prop in this.Properties)
                    {
                        clonedItem.Properties.Add(prop.Clone());
                    }

                    return clonedItem;
                }
                public override string ToString()
                {
                    return String.Format("{0}:{1}", Name, Enabled);
                }
            }

            public class MasterPagePropertyValue
            {
                [XmlAttribute("controlName")]
                public string ControlName;

                [XmlAttribute("propertyName")]
                public string PropertyName;

                [XmlAttribute("value")]
                public string Value;

                [XmlIgnore]
                public string ControlId
                {
                    // Plain concatenation: ControlName "Header" and PropertyName "Visible" give
                    // "HeaderVisible", and a null part counts as empty.
                    get { return ControlName + PropertyName; }
                }

                public MasterPagePropertyValue Clone()
                {
                    return new MasterPagePropertyValue
                    {
                        ControlName = this.ControlName,
                        PropertyName = this.PropertyName,
                        Value = this.Value
                    };
                }

                public override string ToString()
                {
                    return this.ControlName + "-" + this.PropertyName + ":" + this.Value;
                }
            }

            [XmlInclude(typeof(SavedValue))]
            public class LayoutItem : SavedValue
            {
            }

            public class SizableElement : SavedValue
            {
                [XmlAttribute("type")]
                public CfgPropertyTypes Type;

                [XmlAttribute("selectorType")]
                public CssSelectorTypes SelectorType;

                [XmlAttribute("variableId")]
                public string VariableId;

                [XmlAttribute("defaultValueVariableId")]
                public string DefaultValueVariableId;

                /// <summary>
                /// XmlSerializer calls this by naming convention and omits the selectorType
                /// attribute when it is None.
                /// </summary>
                public bool ShouldSerializeSelectorType()
                {
                    return SelectorType != CssSelectorTypes.None;
                }

                private CfgProperty m_cfgProperty;

                [XmlIgnore]
                public CfgProperty CfgProperty
                {
                    set
                    {
                        // Assigning a CfgProperty rebuilds OptionValues from its option values,
                        // copying the option name, value name, value and old value, and discarding
                        // what the list held before.
                        m_cfgProperty = value;
                        OptionValues.Clear();
                        foreach (CfgProperty.DesignSystemOptionValue option in m_cfgProperty.OptionValues)
                        {
                            OptionValues.Add(new OptionValue { OptionName = option.OptionName, OptionValueName = option.ValueName, Value = option.Value, OldValue = option.OldValue });
                        }
                    }
                    get
                    {
                        // Built on first read from this element's own fields, so Type,
                        // SelectorType, Name, VariableId and DefaultValueVariableId should be set
                        // before then.
                        if (m_cfgProperty == null)
                        {
                            var item = new SizableItem { Type = Type, SelectorType = SelectorType, SelectorId = Name, VariableId = VariableId, DefaultValueVariableId = DefaultValueVariableId };
                            m_cfgProperty = CfgProperty.Create(item);
                        }
                        return m_cfgProperty;
                    }
                }

                public void MapValues(SynchedSelector cfgItem)
                {
                    foreach (CfgProperty.DesignSystemOptionValue option in this.CfgProperty.OptionValues)
                    {
                        // Only options whose current value has a mapping in the selector change.
                        // The mapped target, formatted with its important flag, and the custom
                        // flag are written to the CfgProperty option and mirrored into the saved
                        // option value, which is added if missing.
                        if (cfgItem.GetMappedValue(option.Value, out MappedValue mappedValue))
                        {
                            option.Value = CfgProperty.GetValue(mappedValue.To, mappedValue.Important);
                            option.CustomValue = mappedValue.CustomValue;
                            var val = this.GetOptionValue(option.ValueName);
                            val.Value = option.Value;
                            val.CustomValue = option.CustomValue;
                        }
                    }
                }


                public override string ToString()
                {
                    // Labels by selector name unless VariableId is a CSS variable, in which case
                    // the variable id is used.
                    if (!CfgProperty.IsCssVariable(this.VariableId))
                    {
                        return String.Format("{0}-{1}", Name, Type);
                    }
                    return String.Format("{0}-{1}", VariableId, Type);
                }

                public override int GetHashCode()
                {
                    // When Name is null the sum is null, so the hash falls back to VariableId's
                    // hash, or 0 when that is null too.
                    return (Type.GetHashCode() + SelectorType.GetHashCode() + Name?.GetHashCode()) ?? VariableId?.GetHashCode() ?? 0;
                }
                public override bool Equals(object obj)
                {
                    SizableElement ctrl;
                    // A null or non-SizableElement argument makes the right side null, the
                    // comparison false and the result false.
                    if (this.SelectorType == (ctrl = obj as SizableElement)?.SelectorType)
                    {
                        if (this.Type == ctrl.Type)
                        {
                            if (Strings.EqualsIgnoreCase(this.Name, ctrl.Name))
                            {
                                return string.Equals(VariableId, ctrl.VariableId, StringComparison.InvariantCultureIgnoreCase);
                            }
                        }
                    }
                    return false;
                }
            }

            public abstract class SavedValue
            {
                [XmlAttribute("name")]
                public string Name;

                [XmlArray("optionValues")]
                [XmlArrayItem("optionValue")]
                public List<OptionValue> OptionValues;
                /// <summary>
                /// Set by FixReadValues; once true, NeedsToBeSaved stays true whatever the option
                /// values hold.
                /// </summary>
                private bool m_isReadValue = false;

                public virtual SavedValue FixReadValues()
                {
                    // Copying Value into OldValue makes every option unchanged, so Changed is a
                    // later edit measured against what was read.
                    foreach (OptionValue option in OptionValues)
                    {
                        option.OldValue = option.Value;
                    }
                    m_isReadValue = true;

                    return this;
                }

                public virtual bool NeedsToBeSaved
                {
                    get
                    {
                        return OptionValues.Any(x => x.Changed) || m_isReadValue;
                    }
                }

                public bool ShouldSerializeOptionValues()
                {
                    var optionValues = OptionValues;
                    // Lets XmlSerializer drop the optionValues element when the list is null or
                    // empty.
                    return optionValues == null ? false : optionValues.Count > 0;
                }

                public OptionValue DefaultOptionValue()
                {
                    // When there are no options, a Not Specified entry is created and added, so
                    // the result is never null.
                    OptionValue o = OptionValues.FirstOrDefault();
                    if (o == null)
                    {
                        o = GetOptionValue(DesignSystemOptions.Definitions.EmptyOptions.None);//Not Specified option
                    }
                    return o;
                }

                public OptionValue GetOptionValue(string optionValueName)
                {
                    // Case-insensitive match on the value name. A miss appends a new option, so
                    // calling this also grows the list.
                    OptionValue option = OptionValues.Find(x => Strings.EqualsIgnoreCase(optionValueName, x.OptionValueName));
                    if (option == null)
                    {
                        option = new OptionValue { OptionValueName = optionValueName };
                        OptionValues.Add(option);
                    }
                    return option;
                }

                public void SetValues(CfgProperty cfgProperty)
                {
                    CfgProperty.DesignSystemOptionValue option;

                    foreach (OptionValue optionItem in OptionValues)
                    {
                        // Options the CfgProperty does not know are skipped. Only Value is copied
                        // across, not OldValue or the custom flag.
                        option = (CfgProperty.DesignSystemOptionValue)cfgProperty.GetOptionValue(optionItem.OptionValueName);
                        if (option != null)
                        {
                            option.Value = optionItem.Value;
                        }
                    }
                }

                protected SavedValue()
                {
                    OptionValues = new List<OptionValue>();
                }

                public class OptionValue
                {
                    [XmlAttribute("optionName")]
                    public string OptionName;

                    [XmlAttribute("optionValueName")]
                    public string OptionValueName;

                    [XmlAttribute("customValue")]
                    public bool CustomValue;

                    [XmlAttribute("value")]
                    public string Value;

                    [XmlIgnore]
                    public string OldValue;

                    /// <summary>
                    /// The customValue attribute is written only when it is true.
                    /// </summary>
                    public bool ShouldSerializeCustomValue()
                    {
                        return CustomValue;
                    }

                    /// <summary>
                    /// Plain string inequality: a fresh option with both values null is unchanged,
                    /// and setting Value to anything non-null marks it changed.
                    /// </summary>
                    public bool Changed => OldValue != Value;

                    public OptionValue()
                    {
                        // New options start on the empty option set and its first value name,
                        // which object initializers may then overwrite.
                        this.OptionName = DesignSystemOptions.Definitions.EmptyOptions.OptionName;
                        this.OptionValueName = DesignSystemOptions.Definitions.EmptyOptions.OptionValues[0];
                    }
                }
            }

            public enum AllowedStyles
            {
                Any,
                Theme,
                DesignSystem
            }

            /// <summary>
            /// Constants used as field initializers in the wizard, so they are the values kept when
            /// XML leaves those elements out.
            /// </summary>
            public static class Defaults
            {
                public const string OutputMasterPageName = "K2BT_MasterPage";
                public const string OutputMasterPageDescription = "LanviRa Master Page";
                public const bool SetDefaultTheme = true;
                public const bool OverwriteMasterPage = true;
                public const bool SetDefaultMasterPage = true;
            }
        }

        /// <summary>
        /// A value type, so reading ColorScheme into a local gives a copy whose edits do not reach
        /// the wizard.
        /// </summary>
        public struct SelectedColorScheme
        {
            [XmlAttribute("colorScheme")]
            public string Name;

            [XmlArray("colors")]
            [XmlArrayItem("color")]
            public List<HtmlColorMap> ChangedColors;
        }

        static partial void DesignSystemDeserializeUnknownElement(XmlElementEventArgs e, ref bool accepted)
        {
            // Sets accepted to whatever DesignSystemCfg reports for the unknown element; the
            // attribute handler below does the same for attributes.
            accepted = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Deserialize_UnknownElement(e);
        }

        static partial void DesignSystemDeserializeUnknownAttribute(XmlAttributeEventArgs e, ref bool accepted)
        {
            accepted = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Deserialize_UnknownAttribute(e);
        }
    }
}
