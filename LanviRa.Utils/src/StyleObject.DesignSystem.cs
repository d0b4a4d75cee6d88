/*
 * Turns a design-token parse tree back into formatted text and links the design-system wizard
 * options to the token values and CSS of a style. GetOriginalText and GetChildrenText call each
 * other to walk the tree, writing each terminal into a Source with spacing and indentation chosen
 * by the punctuation it is. The remaining members read and write values through GetTokenValue,
 * SetTokenValue, the CSS object and StylesSource. They decide between a named token, a CSS
 * selector property and a var(--name) reference that points back to a default token.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Xml.XPath;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Common.Helpers.Encoding;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Objects;
using Jalnora.UI.Framework.Services;
using Jalnora.UI.Framework.Search;
using Genexus.Design.Grammars;
using LanviRa.Utils.Preview;
using Microsoft.Web.Administration;
using Settings;

namespace LanviRa.Utils
{
	public partial class StyleObject
	{
		public partial class DesignSystemStyleObject : InternalStyleObject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			private void GetOriginalText(IParseTree context, Source source)
			{
				// Error nodes write nothing, so text the parser could not match is dropped from
				// the output.
				if (context is IErrorNode)
				{
					return;
				}

				if (context is ITerminalNode)
				{
					string text = context.GetText();

					switch (text)
					{
						// Indent is called before the line break here, and Outdent before the
						// break below, so the level change applies to the next line written.
						case "{":
							source.AppendLine();
							source.Append(text);
							source.Indent();
							source.AppendLine();
							break;

						case "}":
							source.Outdent();
							source.AppendLine();
							source.Append(text);
							source.AppendLine();
							break;

						// Example: the terminals "b", ":", "c" and ";" are written as "b: c;"
						// followed by a line break.
						case ":":
							source.Append(text);
							source.Append(" ");
							break;

						case "=":
							source.Append(" ");
							source.Append(text);
							source.Append(" ");
							break;

						case ";":
							source.Append(text);
							source.AppendLine();
							break;

						// ANTLR gives the end-of-file token the text "<EOF>", so it is skipped and
						// never appears in the output.
						case "<EOF>":
							return;

						default:
							source.Append(text);
							break;
					}
				}
				else if (context is DesignTokensParser.DesigntokensContext)
				{
					// Only the first two children are separated by a space. Every child from index
					// 2 on is written with no separator added.
					GetOriginalText(context.GetChild(0), source);
					source.Append(" ");
					GetOriginalText(context.GetChild(1), source);

					int count = context.ChildCount;

					for (int i = 2; i < count; i++)
					{
						GetOriginalText(context.GetChild(i), source);
					}
				}
				else if (context is DesignTokensParser.Multi_valueContext)
				{
					DesignTokensParser.Multi_valueContext multi_valueContext = (DesignTokensParser.Multi_valueContext)context;

					int count = multi_valueContext.ChildCount;
					// With zero children, final is -1 and the loop below does not run. Example:
					// for three children "1px", "solid" and "red", spaces go after indexes 0 and 1
					// only, giving "1px solid red".
					int final = count - 1;

					for (int i = 0; i < count; i++)
					{
						IParseTree multiValueChild = multi_valueContext.GetChild(i);

						GetOriginalText(multiValueChild, source);

						if (i != final)
						{
							source.Append(" ");
						}
					}
				}
				else
				{
					// Any other rule node writes its children in order with no extra spacing.
					GetChildrenText(context, source);
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void GetChildrenText(IParseTree context, Source source)
			{
				int numChildren = context.ChildCount;

				for (int i = 0; i < numChildren; i++)
				{
					GetOriginalText(context.GetChild(i), source);
				}
			}

			public override List<string> StyleFonts
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					// Adds one entry per font face that has a "font-family" property, using the
					// first one found. Faces without that property are skipped, and duplicate
					// family names are kept.
					List<string> fonts = new List<string>();

					foreach (DesignStylesListenerImpl.FontFace fontFace in StylesListener.FontFaces)
					{
						DesignStylesListenerImpl.Property Family = fontFace.Properties.FirstOrDefault(p => p.Name == "font-family");
						if (Family != null)
						{
							fonts.Add(Family.Value);
						}
					}

					return fonts;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void InitializeCfgProperty(DesignSystemCfg.CfgProperty cfgProperty, DesignSystemCfg.CssSelectorTypes selectorType, string selectorId, string variableId, string defaultValueVariableId)
			{
				foreach (DesignSystemCfg.CfgProperty.DesignSystemOptionValue optionValue in cfgProperty.OptionValues)
				{
					string tokenValue;

					// When the property is backed by a token for variableId, the token value is
					// read directly. The bool result is ignored because tokenValue is an out
					// parameter and is always assigned.
					if (cfgProperty.HasToken(variableId))
					{
						GetTokenValue(optionValue.DesignSystemOptionsValues, cfgProperty.TokenSet, variableId, out tokenValue);
					}
					else if (selectorId == null)
					{
						// Without a selector there is no CSS property to read, so the option gets
						// a null TokenValue.
						TALTALINOutput.Warning($"No 'selectorId' specified for property {cfgProperty.Name} - {selectorType}, defaultToken:{defaultValueVariableId}, token:{variableId}");
						tokenValue = null;
					}
					else
					{
						tokenValue = CSS.GetClassPropertyValue(selectorType, selectorId, cfgProperty, out _, out _);

						// A CSS value such as "var(--x)" is only a reference, so the value of the
						// default token is used instead.
						if (IsVariableReference(tokenValue, out string _))
						{
							GetTokenValue(optionValue.DesignSystemOptionsValues, cfgProperty.TokenSet, defaultValueVariableId, out tokenValue);
						}
					}

					optionValue.TokenValue = tokenValue;

					// The original value comes from the default token, or from variableId when no
					// default id is given. It is set only when the lookup succeeds, so otherwise
					// it keeps its earlier value.
					if (GetTokenValue(optionValue.DesignSystemOptionsValues, cfgProperty.TokenSet, defaultValueVariableId ?? variableId, out string tokenOriginalValue))
					{
						optionValue.TokenOriginalValue = tokenOriginalValue;
					}
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool IsVariableReference(string value, out string variableName)
			{
				variableName = null;

				if (value != null)
				{
					// The pattern is not anchored, so the first var(--name) anywhere in the value
					// matches. The name must start with a letter and then use only letters, digits
					// or underscores. Example: "var(--Primary_1)" gives "Primary_1", while
					// "var(--a-b)" does not match.
					Match match = Regex.Match(value, @"var\(--([a-z][a-z0-9_]*)\)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

					if (match.Success)
					{
						variableName = match.Groups[1].ToString();
					}
				}

				// True only when a match set the name. A null value returns false.
				return variableName != null;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string ReadonlyClassName(string className)
			{
				// Class names are not changed; the read-only state is carried by the attribute
				// from ReadonlyCssAttribute.
				return className;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string ReadonlyCssAttribute()
			{
				// The leading space lets the attribute be appended straight after other markup.
				return " data-gx-readonly=\"\"";
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string ColorVariableName(string colorName)
			{
				return TokenVariableName("colors", colorName);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string GetTokenValueFromCss(string tokenSet, string variableId)
			{
				// The two out values from the CSS lookup are discarded.
				return CSS.GetVariableValue(TokenVariableName(tokenSet, variableId), out _, out _);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void SetColorValueInCss(CSS css, string colorName, string colorValue)
			{
				css.SetColorValue(TokenVariableName("colors", colorName), colorValue);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void SetElementValueInCss(CSS css, DesignSystemCfg.CssSelectorTypes selectorType, string selectorId, string variableId, DesignSystemCfg.CfgProperty cfgProperty, string value)
			{
				css.SetElementValue(selectorType, selectorId, variableId, cfgProperty, value);
			}

			public override IEnumerable<PreviewColor> AvailableColors
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					// The colors are yielded lazily, so a new PreviewColor is created for each
					// entry every time the sequence is enumerated.
					foreach (string color in CSS.AvailableColors)
					{
						PreviewColor previewColor = new PreviewColor(color);

						yield return previewColor;
					}
				}
			}


			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void SetPropertyValue(Settings.DesignSystemConfigurationWizard.SizableElement item, DesignSystemCfg.CfgProperty.DesignSystemOptionValue optionValue)
			{
				// Token-backed properties are written as a token. Otherwise the selector property
				// in StylesSource is rewritten.
				if (item.CfgProperty.HasToken(item.VariableId))
				{
					SetTokenValue(item.CfgProperty.TokenSet, item.VariableId, optionValue.TokenValue);
				}
				else
				{
					// When the option is the original value and a default token exists, a
					// reference to that token is written instead of a literal, so the property
					// stays tied to the default.
					if (optionValue.IsOriginalValue && item.CfgProperty.HasToken(item.DefaultValueVariableId))
					{
						StylesSource = StylesSource.Replace(item.SelectorType, item.Name, item.VariableId, item.CfgProperty, item.CfgProperty.TokenReference(item.DefaultValueVariableId));
					}
					else
					{
						StylesSource = StylesSource.Replace(item.SelectorType, item.Name, item.VariableId, item.CfgProperty, optionValue.TokenValue);
					}
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			protected override bool SetColorValue(HtmlColorMap htmlColorMap, bool resetStyle)
			{
				bool state = false;
				HtmlColorMap.ColorState colorState;
				IParseTree context;

				// Variant colors write the light and dark scheme tokens separately. Each one is
				// logged and sets the result only when its SetTokenValue reports a change.
				if (htmlColorMap.Variant)
				{
					colorState = htmlColorMap.GetColorState(DesignSystemOptions.Definitions.ColorVariant.Light);

					if (SetTokenValue(DesignSystemOptions.LightColorScheme, "colors", htmlColorMap.Name, colorState.SelectedHtmlColor))
					{
						TALTALINOutput.Message($"Color {htmlColorMap.Name} changed ({colorState.StoredHtmlColor}->{colorState.SelectedHtmlColor}).");
						state = true;
					}

					colorState = htmlColorMap.GetColorState(DesignSystemOptions.Definitions.ColorVariant.Dark);

					if (SetTokenValue(DesignSystemOptions.DarkColorScheme, "colors", htmlColorMap.Name, colorState.SelectedHtmlColor))
					{
						TALTALINOutput.Message($"Color {htmlColorMap.Name} changed ({colorState.StoredHtmlColor}->{colorState.SelectedHtmlColor}).");
						state = true;
					}
				}
				else
				{
					colorState = htmlColorMap.InvariantColorState;

					// If the color token exists in the Empty options, it is overwritten in place
					// and the result stays false. Only the light-scheme write can return true in
					// this branch.
					if (GetTokenParseTree(DesignSystemOptions.Empty, "colors", htmlColorMap.Name, out context, out _))
					{
						SetTokenValue(context, colorState.SelectedHtmlColor);
					}
					else if (SetTokenValue(DesignSystemOptions.LightColorScheme, "colors", htmlColorMap.Name, colorState.SelectedHtmlColor))
					{
						state = true;
					}

					// In the invariant branch, the change is logged even when neither write
					// reported a change.
					TALTALINOutput.Message($"Color {htmlColorMap.Name} changed ({colorState.StoredHtmlColor}->{colorState.SelectedHtmlColor}).");
				}

				return state;
			}
		}
	}
}
