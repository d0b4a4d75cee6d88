/*
 * Models one configurable style property whose value is stored per design-system option. Each
 * property lazily builds a DesignSystemOption that holds one DesignSystemOptionValue per option
 * value name. Value, Important and OldValue act on the first of those values, and each value keeps
 * the CSS text and its "!important" flag apart. Compound and same-value properties are groups that
 * PropertiesToSet expands to leaf properties. Create maps a CfgPropertyTypes value to a subclass
 * and gives each leaf a fresh Guid, while the static helpers convert names between hyphen and
 * underscore forms and build token references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LanviRa.Utils.DesignSystemCfg.CssComponents;

namespace LanviRa.Utils.DesignSystemCfg
{
	public abstract class CfgProperty 
	{
		#region Definitions
		public enum DelimitOptions
		{
			None,
			Quotes,
			QuotesOptional
		}

		/// <summary>
		/// Token set names that CssVariableName and TokenReference put in front of a variable id;
		/// AvailableTokenSets yields them in this declared order.
		/// </summary>
		public static class TokenSets
		{
			public const string Colors = "colors";
			public const string Fonts = "fonts";
			public const string FontSizes = "fontSizes";
			public const string Spacing = "spacing";
			public const string Borders = "borders";
			public const string Shadows = "shadows";
			public const string Radius = "radius";
			public const string MediaQueries = "mediaqueries";
			public const string Times = "times";
			public const string Opacity = "opacity";
			public const string Zindex = "zindex";
			public const string TimingFunction = "timingfunction";
		}
		/// <summary>
		/// Wraps one option definition and holds the value slots for its option value names; the
		/// one-argument constructor uses DesignSystemOptions.Definitions.EmptyOptions.
		/// </summary>
		public class DesignSystemOption
		{
			/* public */
			public DesignSystemOption(CfgProperty parent):this(parent, DesignSystemOptions.Definitions.EmptyOptions)
			{}
			public DesignSystemOption(CfgProperty parent, DesignSystemOptions.Definition definition)
			{
				Parent = parent;
				Definition = definition;
			}

			/// <summary>
			/// Virtual factory that lets subclasses supply derived value types; OptionValues calls
			/// it once for each name in Definition.OptionValues, always passing
			/// Definition.OptionName.
			/// </summary>
			public virtual DesignSystemOptionValue DesignSystemOptionValue(CfgProperty parent, string name, string value)
			{
				return new DesignSystemOptionValue(parent, name, value);
			}

			public IEnumerable<DesignSystemOptionValue> OptionValues
			{
				get
				{
					// Built on first read, so the virtual factory runs after construction; the
					// list follows Definition.OptionValues order, and its first entry is what
					// GetDefaultOptionValue returns.
					if (m_OptionValues == null)
					{
						m_OptionValues = new List<DesignSystemOptionValue>();
						foreach (string optionValueName in Definition.OptionValues)
						{
							m_OptionValues.Add(this.DesignSystemOptionValue(Parent, Definition.OptionName, optionValueName));
						}
					}

					return m_OptionValues;
				}
			}

			public DesignSystemOptionValue GetOptionValue(string optionValueName)
			{
				// Matches on ValueName only, ignoring case; returns null when no value has that
				// name.
				return OptionValues.FirstOrDefault(x => Strings.EqualsIgnoreCase(optionValueName, x.ValueName));
			} 
			public DesignSystemOptionValue GetOrAddOptionValue(string optionName, string optionValueName)
			{
				// Reading OptionValues here also guarantees m_OptionValues is built before the Add
				// below; a miss adds a plain DesignSystemOptionValue rather than one from the
				// virtual factory.
				var optionValue = CfgProperty.DesignSystemOptionValue.Get(OptionValues, optionName, optionValueName);
				if (optionValue == null)
				{
					optionValue = new DesignSystemOptionValue(Parent, optionName, optionValueName);
					m_OptionValues.Add(optionValue);
				}
				return optionValue;
			}
			public DesignSystemOptionValue GetDefaultOptionValue()
			{
				// First value in definition order, or null when the definition lists no values.
				return OptionValues.FirstOrDefault();
			} 
			public DesignSystemOption Clone()
			{
				// The list is new and each value is copied, so edits to the clone's values do not
				// reach the original; Parent and Definition are shared.
				return new DesignSystemOption(Parent, Definition) {m_OptionValues = new List<DesignSystemOptionValue>(OptionValues.Select(x => x.Clone()))};
			}

			/* protected */
			protected readonly CfgProperty Parent;
			public readonly DesignSystemOptions.Definition Definition;
			protected List<DesignSystemOptionValue> m_OptionValues;
		}
		/// <summary>
		/// One value slot of an option: the CSS text without its "!important" suffix, the Important
		/// flag, a default and an old value used to detect changes.
		/// </summary>
		public class DesignSystemOptionValue
		{
			/* public */
			public DesignSystemOptionValue(CfgProperty parent, string optionName, string valueName)
			{
				Parent = parent;
				OptionName = optionName;
				ValueName = valueName;
			}

			public virtual string Value
			{
				get
				{
					// Puts the suffix back on read: stored "red" with Important true reads as "red
					// !important".
					return CfgProperty.GetValue(m_value, Important);
				}

				set
				{
					// Rejected input leaves the previous value in place. Parsing also rewrites
					// Important, so "12px !important" stores "12px" with Important true, and a
					// later "14px" clears the flag.
					if (IsValidValue(value))
						m_value = ParseValue(value, out Important);
				}
			}
			
			public bool Important;
			public string OptionName;
			public string ValueName;
			public bool CustomValue;
			public virtual bool IsValidValue(string value)
			{
				return true;
			}

			public virtual string DefaultValue { get; set; }
			public virtual string OldValue
			{
				get { return m_oldValue; }
				set 
				{ 
					m_oldValue = value; 
					// Also assigns Value, so right after this the value normally equals OldValue
					// and Changed is false.
					Value = value; 
				}
			}

			public bool IsDefault
			{
				// Compares ignoring case and includes any " !important" suffix, since it reads the
				// Value getter.
				get { return Strings.EqualsIgnoreCase(DefaultValue, Value); }
			}

			public bool Changed
			{
				// Plain string comparison, so unlike IsDefault a change in letter case counts as a
				// change.
				get { return OldValue != Value; }
			}

			public List<Genexus.Design.Grammars.DesignTokensListenerImpl.Option> DesignSystemOptionsValues
			{
				get
				{
					// The empty option maps to the shared DesignSystemOptions.Empty list; any
					// other option gives a new one-entry list holding its option name and value
					// name.
					if (OptionName == DesignSystemOptions.Definitions.EmptyOptions.OptionName)
						return DesignSystemOptions.Empty;
					return new List<Genexus.Design.Grammars.DesignTokensListenerImpl.Option>(new[] { new Genexus.Design.Grammars.DesignTokensListenerImpl.Option {Name = OptionName, Value = ValueName} });
				}
			}

			public DesignSystemOptionValue Clone()
			{
				// Shallow copy: strings and flags are copied and Parent is shared.
				return (DesignSystemOptionValue)MemberwiseClone();
			}

			public static DesignSystemOptionValue Get(IEnumerable<DesignSystemOptionValue> list, string optionName, string optionValueName)
			{
				// Both names must match, ignoring case; returns null when nothing matches.
				return list.FirstOrDefault(x => Strings.EqualsIgnoreCase(optionName, x.OptionName) && Strings.EqualsIgnoreCase(optionValueName, x.ValueName));
			}

			/* protected */
			protected readonly CfgProperty Parent;
			private string m_value;
			private string m_oldValue;
		}

		#endregion
		
		#region Properties

		public abstract CfgPropertyTypes Type{ get; }
		private string m_gxPropertyName;
		public virtual string GxPropertyName
		{
			// Cached on first read; a same-value group takes the name of its first member, and
			// other properties derive it from CssPropertyName.
			get { return m_gxPropertyName ?? (m_gxPropertyName = IsSameValueProperty ? SameValueProperties[0].GxPropertyName : GetGxPropertyName(CssPropertyName)); }
		}
		public abstract string CssPropertyName { get; }
		public virtual bool IsCustomProperty { get { return m_isCustomProperty; } }
		public virtual DelimitOptions ValueIsDelimited { get { return m_valueIsDelimited; } }
		public virtual string TokenSet { get { return null; } }
		public bool HasTokenSet { get { return TokenSet != null; } }
		public virtual CfgProperty[] SameValueProperties { get { return null; } }
		private readonly bool m_isCustomProperty;
		private readonly DelimitOptions m_valueIsDelimited;
		private CfgProperty[] m_Components;
		/// <summary>
		/// A non-null array marks the property as compound; the private setter is the only writer
		/// in this class, while subclasses can override the getter.
		/// </summary>
		protected virtual CfgProperty[] Components { get { return m_Components; } private set { m_Components = value; } }
		public readonly string DefaultVariableName;

		#endregion

		#region Methods
		
		public CfgProperty()
		{
		}
		public CfgProperty(string variableName) : this()
		{
			DefaultVariableName = variableName;
		}
		
		public virtual void InitializeCfgProperty(StyleObject styleObject, SizableItem sizableItem)
		{
			// Initializes each leaf, not the group itself, with the sizable item's selector and
			// variable ids.
			foreach (CfgProperty propertyType in PropertiesToSet)
			{
				styleObject.InitializeCfgProperty(propertyType, sizableItem.SelectorType, sizableItem.SelectorId, sizableItem.VariableId, sizableItem.DefaultValueVariableId);
			}
		}

		public virtual bool IsValidValue(string value)
		{
			return true;
		}

		public string ClassPropertyName
		{
			get { return IsCustomProperty ? CustomPropertyName : GxPropertyName;  }
		}

		public bool IsCompoundProperty
		{
			get { return Components != null; }
		}

		public bool IsSameValueProperty
		{
			get { return SameValueProperties != null; }
		}

		public bool IsPropertyGroup
		{
			get { return IsCompoundProperty || IsSameValueProperty; }
		}

		public const string CustomPropertyName = "customCssProperties";

		public bool IsCssVariable(string variableId)
		{
			// True only when the property belongs to a token set and a variable id is given.
			return HasTokenSet && variableId != null;
		}
		
		public string CssVariableName(string variableId)
		{
			return CssVariableName(TokenSet, variableId);
		}
		
		public string TokenReference(string variableId)
		{
			return TokenReference(TokenSet, variableId);
		}

		private Guid Guid
		{
			// Groups have no Guid of their own: a compound reports its first component's and a
			// same-value group its first member's, so both share an Identifier with that leaf. The
			// setter writes only the own field.
			get { return IsCompoundProperty ? Components[0].Guid : (IsSameValueProperty ? SameValueProperties[0].Guid : m_guid); }
			set { m_guid = value; }
		}
		private Guid m_guid;
		public string Identifier
		{
			get
			{
				// The "N" format is 32 hex digits without hyphens, so the identifier is "Pty"
				// followed by them.
				return "Pty" + Guid.ToString("N");
			}
		}

		private string GetOptionValueName(List<DesignSystemOptions.Value> activeDsoValues)
		{
			// Uses the entry for this property's option name from the active values; when the list
			// is null or has no entry, it falls back to the first defined value, and First throws
			// if the option defines none.
			return activeDsoValues?.Find(x => Strings.EqualsIgnoreCase(Option.Definition.OptionName, x.OptionName))?.OptionValueName
						?? Option.OptionValues.First().ValueName;
		}
		public DesignSystemOptionValue GetOptionValue(string optionValueName)
		{
			return Option.GetOptionValue(optionValueName);
		}
		public DesignSystemOptionValue GetOptionValue(List<DesignSystemOptions.Value> activeDsoValues)
		{
			// Returns null when the chosen name is not among this property's option values.
			return Option.GetOptionValue(GetOptionValueName(activeDsoValues));
		}
		public DesignSystemOptionValue GetDefaultOptionValue()
		{
			return Option.GetDefaultOptionValue();
		}

		/// <summary>
		/// Subclasses override this to attach a real option definition; the default uses the empty
		/// option.
		/// </summary>
		protected virtual DesignSystemOption GetDesignSystemOption()
		{
			return new DesignSystemOption(this);
		}

		private DesignSystemOption Option
		{
			get
			{
				// Created on first use instead of in the constructor, so the virtual call runs on
				// a fully built subclass.
				if (m_option == null)
				{
					m_option = GetDesignSystemOption();
				}

				return m_option;
			}
		}

		public IEnumerable<DesignSystemOptionValue> OptionValues
		{
			get
			{
				return Option.OptionValues;
			}
		}

		public DesignSystemOptionValue GetOrAddOptionValue(string optionName, string optionValueName)
		{
			return Option.GetOrAddOptionValue(optionName, optionValueName);
		}

		protected DesignSystemOptionValue OptionValueNone { get { return GetDefaultOptionValue(); } }
		/// <summary>
		/// Moves the default and overwrites the current value only if it still equals the old
		/// default. With default "red" and value "red", UpdateDefault(..., "blue") sets both to
		/// "blue"; if the value was "green" it stays and only DefaultValue becomes "blue".
		/// </summary>
		public void UpdateDefault(List<DesignSystemOptions.Value> activeDsoValues, string value)
		{
			//if it is value of apdated option value, dont update, else update default
			var optionValue = GetOptionValue(activeDsoValues);
			if (optionValue.IsDefault)
				optionValue.Value = value;
			optionValue.DefaultValue = value;
		}

		public void Reset(List<DesignSystemOptions.Value> activeDsoValues, string value)
		{
			// Unlike UpdateDefault, overwrites the value whatever it currently is.
			var optionValue = GetOptionValue(activeDsoValues);
			optionValue.Value = value;
			optionValue.DefaultValue = value;
		}

		public virtual string Value
		{
			get
			{
				return OptionValueNone.Value;
			}

			set
			{
				// The suffix is stripped here, so the option value's own setter parses a string
				// without it and sets Important to false; the flag is restored on the following
				// line, which must come after the assignment.
				if (IsValidValue(value))
				{
					bool important;
					OptionValueNone.Value = ParseValue(value, out important);
					OptionValueNone.Important = important;
				}
			}
		}
		
		public bool Important
		{
			get
			{
				return OptionValueNone.Important;
			}

			set
			{
				OptionValueNone.Important = value;
			}
		}
		public virtual string OldValue
		{
			get
			{
				return OptionValueNone.OldValue;
			}

			set
			{
				// Records the raw old string on the option value, then runs this class's Value
				// setter so the property's IsValidValue and the Important handling apply too.
				OptionValueNone.OldValue = value;
				Value = value;
			}
		}

		public virtual bool Changed()
		{
			// True when any option value name reports a change in any leaf.
			return Option.OptionValues.Any(y => Changed(y.ValueName));
		}
		public virtual bool Changed(string optionValueName)
		{
			// Looks the name up in each leaf's own option, so every leaf must define
			// optionValueName or the lookup returns null.
			return PropertiesToSet.Any(x => x.Option.GetOptionValue(optionValueName).Changed);
		}
		public virtual CfgProperty Clone()
		{
			// MemberwiseClone keeps the Components and SameValueProperties references of the
			// original; only the option is copied in depth, and reading Option builds it first if
			// needed.
			var clone = (CfgProperty)MemberwiseClone();
			clone.m_option = Option.Clone();
			return clone;
		}
		public static string GetValue(string value, bool important)
		{
			// Null stays null; otherwise the suffix is added only when important is set.
			return value == null ? null : value + (important ? " !important" : string.Empty);
		}
		public static string ParseValue(string value, out bool important)
		{
			string val;
			System.Text.RegularExpressions.Match match;
			if (value == null)
			{
				important = false;
				return null;
			}
			// The lazy group with \s* drops spaces before the marker: "10px  !important " gives
			// "10px" and true, while "10px" is returned unchanged with false.
			if ((match = Regex.Match(value, @"(.*?)\s*!important\s*$")).Success)
			{
				val = match.Groups[1].Value;
				important = true;
			}
			else
			{
				val = value;
				important = false;
			}
			return val;
		}

		private DesignSystemOption m_option;
		
		#endregion
		


		/// <summary>
		/// A plain property yields itself. A compound yields the leaves of each component
		/// recursively, and a same-value group yields its members directly without recursing; a
		/// group itself is never yielded.
		/// </summary>
		public IEnumerable<CfgProperty> PropertiesToSet
		{
			get
			{
				if (!IsPropertyGroup)
				{
					yield return this;
				}
				if (Components != null)
				{
					foreach (var component in Components)
					{
						foreach (var property in component.PropertiesToSet)
						{
							yield return property;
						}
					}
				}
				if (SameValueProperties != null)
				{
					foreach (var property in SameValueProperties)
					{
						yield return property;
					}
				}
			}
		}
		#region Utils
		public static CfgProperty Create(SizableItem sizableItem)
		{
			return Create(sizableItem.Type, sizableItem.DefaultValueVariableId);
		}
		/// <summary>
		/// Only the colour types take DefaultValueVariableId, and every other type ignores it;
		/// Generic and any unlisted type throw ArgumentException.
		/// </summary>
		public static CfgProperty Create(CfgPropertyTypes Type, string DefaultValueVariableId)
		{
			CfgProperty cssProperty;
			switch (Type)
			{
				case CfgPropertyTypes.PaddingVertical:
					cssProperty = new PaddingVerticalCfgProperty();
					break;
				case CfgPropertyTypes.PaddingTop:
					cssProperty = new PaddingTopCfgProperty();
					break;
				case CfgPropertyTypes.PaddingRight:
					cssProperty = new PaddingRightCfgProperty();
					break;
				case CfgPropertyTypes.PaddingBottom:
					cssProperty = new PaddingBottomCfgProperty();
					break;
				case CfgPropertyTypes.PaddingLeft:
					cssProperty = new PaddingLeftCfgProperty();
					break;
				case CfgPropertyTypes.Font:
					cssProperty = new FontCfgProperty();
					break;
				case CfgPropertyTypes.FontFamily:
					cssProperty = new FontFamilyCfgProperty();
					break;
				case CfgPropertyTypes.FontSize:
					cssProperty = new FontSizeCfgProperty();
					break;
				case CfgPropertyTypes.FontStyle:
					cssProperty = new FontStyleCfgProperty();
					break;
				case CfgPropertyTypes.FontWeight:
					cssProperty = new FontWeightCfgProperty();
					break;
				case CfgPropertyTypes.MarginTop:
					cssProperty = new MarginTopCfgProperty();
					break;
				case CfgPropertyTypes.MarginBottom:
					cssProperty = new MarginBottomCfgProperty();
					break;
				case CfgPropertyTypes.Height:
					cssProperty = new HeightCfgProperty();
					break;
				case CfgPropertyTypes.MinHeight:
					cssProperty = new MinHeightCfgProperty();
					break;
				case CfgPropertyTypes.AlignVertical:
					cssProperty = new AlignVerticalCfgProperty();
					break;
				case CfgPropertyTypes.AlignItemsVertical:
					cssProperty = new AlignItemsVerticalCfgProperty();
					break;
				case CfgPropertyTypes.FieldWidth:
					cssProperty = new FieldWidthCfgProperty();
					break;
				case CfgPropertyTypes.FieldBorders:
					cssProperty = new FieldBordersCfgProperty();
					break;
				case CfgPropertyTypes.BorderTop:
					cssProperty = new BorderTopCfgProperty();
					break;
				case CfgPropertyTypes.BorderRight:
					cssProperty = new BorderRightCfgProperty();
					break;
				case CfgPropertyTypes.BorderBottom:
					cssProperty = new BorderBottomCfgProperty();
					break;
				case CfgPropertyTypes.BorderLeft:
					cssProperty = new BorderLeftCfgProperty();
					break;
				case CfgPropertyTypes.FieldCorners:
					cssProperty = new FieldCornersCfgProperty();
					break;
				case CfgPropertyTypes.BorderTopCorner:
					cssProperty = new BorderTopCornerCfgProperty();
					break;
				case CfgPropertyTypes.BorderRightCorner:
					cssProperty = new BorderRightCornerCfgProperty();
					break;
				case CfgPropertyTypes.BorderBottomCorner:
					cssProperty = new BorderBottomCornerCfgProperty();
					break;
				case CfgPropertyTypes.BorderLeftCorner:
					cssProperty = new BorderLeftCornerCfgProperty();
					break;
				case CfgPropertyTypes.TextTransform:
					cssProperty = new TextTransformCfgProperty();
					break;
				case CfgPropertyTypes.TextColor:
					cssProperty = new TextColorCfgProperty(DefaultValueVariableId);
					break;
				case CfgPropertyTypes.BackgroundColor:
					cssProperty = new BackgroundColorCfgProperty(DefaultValueVariableId);
					break;
				case CfgPropertyTypes.Generic:
					throw new ArgumentException(string.Format("Do not know how to create a Sizable type of type=\"{0}\".", Type));
				case CfgPropertyTypes.BorderTopColor:
					cssProperty = new BorderTopColorCfgProperty(DefaultValueVariableId);
					break;
				case CfgPropertyTypes.BorderBottomColor:
					cssProperty = new BorderBottomColorCfgProperty(DefaultValueVariableId);
					break;
				case CfgPropertyTypes.BorderLeftColor:
					cssProperty = new BorderLeftColorCfgProperty(DefaultValueVariableId);
					break;
				case CfgPropertyTypes.BorderRightColor:
					cssProperty = new BorderRightColorCfgProperty(DefaultValueVariableId);
					break;
				case CfgPropertyTypes.GenericCorners:
					cssProperty = new GenericCornersCfgProperty();
					break;
				default:
					throw new ArgumentException(string.Format("Do not know how to create a Sizable type of type=\"{0}\".", Type));
			}
			// Only leaves get a new Guid; groups read theirs from their first leaf through the
			// Guid getter.
			foreach (var c in cssProperty.PropertiesToSet)
			{
				c.Guid = Guid.NewGuid();
			}
			return cssProperty;
		}
		#endregion
		#region Utils

		public override string ToString()
		{
			// Gives the CSS name and the default option value, such as "color:red !important".
			return CssPropertyName + ":" + GetDefaultOptionValue().Value;
		}

		public override bool Equals(object obj)
		{
			var other = obj as CfgProperty;
			// Equality uses only the CSS and class names, so two properties with different values
			// compare equal; GetHashCode uses the same two names.
			return other != null && other.CssPropertyName == CssPropertyName && other.ClassPropertyName == ClassPropertyName;
		}

		public override int GetHashCode()
		{
			return CssPropertyName.GetHashCode() + ClassPropertyName.GetHashCode();
		}

		/// <summary>
		/// Holds gx-to-CSS name pairs for names that do not follow the underscore-to-hyphen rule.
		/// </summary>
		private static Dictionary<string, string> PropertyNamesMap = new Dictionary<string, string>();

		public static string GetCssPropertyName(string gxPropertyName)
		{
			if (gxPropertyName == null)
				return null;
			// Without a map entry, underscores become hyphens: "font_size" gives "font-size".
			if (PropertyNamesMap.ContainsKey(gxPropertyName))
				return PropertyNamesMap[gxPropertyName];
			return gxPropertyName.Replace('_', '-');
		}
		public static string GetGxPropertyName(string cssPropertyName)
		{
			if (cssPropertyName == null)
				return null;
			var names = PropertyNamesMap.FirstOrDefault(x => x.Value == cssPropertyName);
			if (!names.Equals(default(KeyValuePair<string, string>)))
				return names.Value;
			// Without a map entry, hyphens become underscores: "border-top-color" gives
			// "border_top_color".
			return cssPropertyName.Replace('-', '_');
		}
		public static string CssVariableName(string tokenSet, string variableId)
		{
			// For tokenSet "colors" and variableId "Accent" this gives "colors_Accent", and
			// TokenReference gives "$colors.Accent".
			return tokenSet + "_" + variableId;
		}
		public static string TokenReference(string tokenSet, string variableId)
		{
			return "$" + tokenSet + "." + variableId;
		}
		public static IEnumerable<string> AvailableTokenSets
		{
			get
			{
				yield return TokenSets.Colors;
				yield return TokenSets.Fonts;
				yield return TokenSets.FontSizes;
				yield return TokenSets.Spacing;
				yield return TokenSets.Borders;
				yield return TokenSets.Shadows;
				yield return TokenSets.Radius;
				yield return TokenSets.MediaQueries;
				yield return TokenSets.Times;
				yield return TokenSets.Opacity;
				yield return TokenSets.Zindex;
				yield return TokenSets.TimingFunction;
			}
		}
		#endregion
	}
}
