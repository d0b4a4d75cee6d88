/*
 * Reads and edits design tokens kept as text in a design system or theme. ThemeStyleObject turns
 * comma-separated theme style names into color token entries, each marked as dark mode or not.
 * DesignSystemStyleObject loads the token and style source text on first use, parses each with an
 * ANTLR lexer and parser, and walks the tree once with a listener that indexes token groups. Token
 * edits change the cached token parse tree in place and then rebuild TokensSource from that tree,
 * so the tree, not the text, holds the current state.
 */
using Jalnora.Architecture.BL.Framework.Model;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.AdvancedServices;
using Jalnora.Genexus.Common.AdvancedServices.DfntCompatibility;
using Jalnora.Genexus.Common.DesignStudio;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Themes;

using System;
using System.Collections.Generic;
using System.Linq;

using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using Genexus.Design.Grammars;
using Jalnora.Genexus.Common.Helpers.Data;
using Jalnora.Genexus.Common.DesignStudio.Nodes.Themes;
using Jalnora.Genexus.Common.Types;
using Jalnora.FrameworkDE.Properties;
using LanviRa.Utils;
using Jayrock.Json;
using System.Web;
using Jalnora.Genexus.Common.Parts.UI;

namespace LanviRa.Utils
{
	public partial class StyleObject
	{
		public partial class ThemeStyleObject : InternalStyleObject
		{
			/// <summary>
			/// Each comma-separated entry of a style name gives one tuple. An entry starting with
			/// ':' is a dark-mode entry whose class follows its second ':'. The dark-mode test
			/// reads the untrimmed entry, so " :dark:x" (after ", ") counts as light, and an empty
			/// entry makes key[0] throw.
			/// </summary>
			public IEnumerable<(string ThemeClass, ColorReference ColorReference)> GetColorTokens(Theme Theme)
			{
				foreach (ThemeStyle themeStyle in Theme.CurrentThemeStyles)
				{
					if (themeStyle.Name != null)
					{
						foreach (string key in themeStyle.Name.Split(','))
						{
							string ThemeClass = key.Trim();
							int position = 0;
							bool isForDarkMode = key[position] == ':';
							if (isForDarkMode)
							{
								// For ":dark:primary", Substring(1) is "dark:primary", IndexOf
								// gives 4, position becomes 5, and ThemeClass is Substring(6),
								// "primary".
								position = key.Substring(1).IndexOf(':') + 1;
								ThemeClass = key.Substring(position + 1);
							}
							yield return (ThemeClass, new ColorReference(themeStyle, isForDarkMode));
						}
					}
				}
				yield break;
			}
		}

		public partial class DesignSystemStyleObject : InternalStyleObject
		{
			/// <summary>
			/// Only valid when the object was built from a DesignSystem, since m_kbobject is cast
			/// directly.
			/// </summary>
			DesignSystem DesignSystem => (DesignSystem)m_kbobject;

			private bool TokensSourceDirty = false;
			private string m_tokensSource;
			/// <summary>
			/// The getter loads and trims the design system source only while the field is null.
			/// The setter stores regenerated text and marks it changed.
			/// </summary>
			private string TokensSource
			{
				get
				{
					if (m_tokensSource == null)
					{
						TokensSourceDirty = false;
						m_tokensSource = DesignSystem.GetSourceCode().Trim();
					}

					return m_tokensSource;
				}
				set
				{
					m_tokensSource = value;
					TokensSourceDirty = true;
				}
			}

			private bool StylesSourceDirty = false;
			private string m_stylesSource;
			private string StylesSource
			{
				get
				{
					if (m_stylesSource == null)
					{
						StylesSourceDirty = false;
						m_stylesSource = DesignSystem.DesignStyles.Source.Trim();
					}

					return m_stylesSource;
				}
				set
				{
					m_stylesSource = value;
					StylesSourceDirty = true;
				}
			}

			/// <summary>
			/// One walker is shared by the styles and tokens listeners.
			/// </summary>
			private readonly ParseTreeWalker m_parseTreeWalker = new ParseTreeWalker();

			public DesignSystemStyleObject(KBModel model) : base(model)
			{
			}

			public DesignSystemStyleObject(DesignSystem designSystem)
				: base(designSystem)
			{
			}

			private DesignStylesParser.DesignstylesContext m_stylesContext;
			/// <summary>
			/// Parsed once from StylesSource and cached, so later changes to StylesSource do not
			/// reparse.
			/// </summary>
			private DesignStylesParser.DesignstylesContext StylesContext
			{
				get
				{
					if (m_stylesContext == null)
					{
						var lex = new DesignStylesLexer(new AntlrInputStream(StylesSource));
						var stream = new CommonTokenStream(lex);
						var parser = new DesignStylesParser(stream);
						m_stylesContext = parser.designstyles();
					}

					return m_stylesContext;
				}
			}

			private DesignStylesListenerImpl m_stylesListener;
			private DesignStylesListenerImpl StylesListener
			{
				get
				{
					if (m_stylesListener == null)
					{
						// The listener starts with an empty property map and is filled by a single
						// walk over the styles tree.
						m_stylesListener = new DesignStylesListenerImpl(new Dictionary<string, DesignStylesListenerImpl.GxProperty>());
						m_parseTreeWalker.Walk(m_stylesListener, StylesContext);
					}

					return m_stylesListener;
				}
			}

			private DesignTokensParser.DesigntokensContext m_tokensContext;
			/// <summary>
			/// Parsed once. Setting TokensSource later does not clear this cache, so edits made to
			/// this tree persist and feed GetCurrentTokenSource.
			/// </summary>
			private DesignTokensParser.DesigntokensContext TokensContext
			{
				get
				{
					if (m_tokensContext == null)
					{
						var lex = new DesignTokensLexer(new AntlrInputStream(TokensSource));
						var stream = new CommonTokenStream(lex);
						var parser = new DesignTokensParser(stream);
						m_tokensContext = parser.designtokens();
					}

					return m_tokensContext;
				}
			}

			private DesignTokensListener m_tokensListener;
			private DesignTokensListener TokensListener
			{
				get
				{
					if (m_tokensListener == null)
					{
						m_tokensListener = new DesignTokensListener();
						m_parseTreeWalker.Walk(m_tokensListener, TokensContext);
					}

					return m_tokensListener;
				}
			}
			/// <summary>
			/// Looks in the unconditioned group first. For the "colors" set it then tries the light
			/// color scheme. Otherwise the token is appended to the unconditioned group found by
			/// the first lookup, or an error is reported when that group is absent.
			/// </summary>
			public bool SetTokenValue(string tokenSet, string tokenName, string value)
			{
				if (GetTokenParseTree(DesignSystemOptions.Empty, tokenSet, tokenName, out var tokenTree, out var tokensTree))
				{
					SetTokenValue(tokenTree, value);
				}
				else
				{
					if (tokenSet.EqualsIgnoreCase("colors")
						&& GetTokenParseTree(DesignSystemOptions.LightColorScheme, tokenSet, tokenName, out tokenTree, out _))
					{
						SetTokenValue(tokenTree, value);
					}
					else
					{
						if (tokensTree == null)
						{
							TALTALINOutput.Error($"The token group for '#{tokenSet}' could not be found in tokens. Please create it and retry.");
							return false;
						}
						else
							return AddTokenValue(tokenName, value, tokensTree);
					}
				}

				return true;
			}

			/// <summary>
			/// Same flow for an explicit condition list, without the colors fallback.
			/// </summary>
			public bool SetTokenValue(List<DesignTokensListenerImpl.Option> conditions, string tokenSet, string tokenName, string value)
			{
				if (GetTokenParseTree(conditions, tokenSet, tokenName, out IParseTree item, out var tokensTree))
				{
					SetTokenValue(item, value);
				}
				else
				{
					if (tokensTree == null)
					{
						TALTALINOutput.InternalError("Could not find tokens for " + string.Join(";", conditions.Select((c) => c.Name)) + " in Design System " + DesignSystem.QualifiedNameString + ".");
						return false;
					}
					else
					{
						return AddTokenValue(tokenName, value, tokensTree);
					}
				}

				return true;
			}

			/// <summary>
			/// item is a property-value node whose children are name, ':' and value. A blank value
			/// removes the node and, through the second RemoveAt at the same index, the ';' that
			/// follows it. Otherwise the value node's children are replaced by one terminal holding
			/// the raw text.
			/// </summary>
			private void SetTokenValue(IParseTree item, string value)
			{
				if (String.IsNullOrWhiteSpace(value))
				{
					var s = item.Parent as DesignTokensParser.PropertyListContext;
					int i = s.children.IndexOf(item);
					s.children.RemoveAt(i);
					s.children.RemoveAt(i);
				}
				else
				{
					var s = item.GetChild(2) as ParserRuleContext;
					s.children.Clear();
					s.AddChild(new TerminalNodeImpl(new CommonToken((int)0, value)));
				}

				TokensSource = GetCurrentTokenSource();
			}

			/// <summary>
			/// A blank value adds nothing and returns false. The new node is parented to the group
			/// of its first entry, so the group must not be empty. It is appended with its own ';'
			/// terminator.
			/// </summary>
			private bool AddTokenValue(string tokenName, string value, IList<IParseTree> tokensTree)
			{
				if (String.IsNullOrWhiteSpace(value))
					return false;

				DesignTokensParser.PropertyvalueContext propertyValueContext = new DesignTokensParser.PropertyvalueContext(tokensTree.First().Parent as DesignTokensParser.PropertyListContext, 0);
				DesignTokensParser.PropertyContext propertyContext = new DesignTokensParser.PropertyContext(tokensTree.First().Parent as DesignTokensParser.PropertyListContext, 0);
				propertyContext.AddChild(new TerminalNodeImpl(new CommonToken(41) { Text = tokenName }));
				propertyValueContext.AddChild(propertyContext);
				propertyValueContext.AddChild(new TerminalNodeImpl(new CommonToken(41) { Text = ":" }));

				var valueContext = new DesignTokensParser.ValueContext(tokensTree.First().Parent as DesignTokensParser.PropertyListContext, 0);
				valueContext.AddChild(new TerminalNodeImpl(new CommonToken(41) { Text = value }));
				propertyValueContext.AddChild(valueContext);

				tokensTree.Add(propertyValueContext);
				tokensTree.Add(new TerminalNodeImpl(new CommonToken(42) { Text = ";" }));

				TokensSource = GetCurrentTokenSource();
				return true;
			}

			/// <summary>
			/// Returns null when the token is not found, including after the light-scheme fallback
			/// for "colors".
			/// </summary>
			private string GetTokenValue(string tokenSet, string tokenName)
			{
				if (GetTokenValue(DesignSystemOptions.Empty, tokenSet, tokenName, out string value))
					return value;
				if (tokenSet.EqualsIgnoreCase("colors"))
					GetTokenValue(DesignSystemOptions.LightColorScheme, tokenSet, tokenName, out value);

				return value;
			}

			private bool GetTokenValue(List<DesignTokensListenerImpl.Option> conditions, string tokenSet, string tokenName, out string value)
			{
				value = null;
				if (tokenSet == null || tokenName == null)
					return false;
				if (GetTokenParseTree(conditions, tokenSet, tokenName, out IParseTree tokenTree, out var _))
				{
					// Child 2 is the value node of the name ':' value triple.
					value = tokenTree.GetChild(2).GetText();
					return true;
				}
				return false;
			}

			/// <summary>
			/// tokens is set from the listener even when no match is found, so callers can append
			/// to the group. Entries whose first child is not a property, such as ';' terminals,
			/// are skipped. The first name matching case-insensitively wins.
			/// </summary>
			private bool GetTokenParseTree(List<DesignTokensListenerImpl.Option> conditions, string tokenSet, string tokenName, out IParseTree tokenTree, out IList<IParseTree> tokens)
			{
				tokenTree = null;
				tokens = TokensListener.GetTokenSet(conditions, tokenSet);
				if (tokens == null)
					return false;
				foreach (var childItem in tokens)
				{
					if(childItem.GetChild(0) is DesignTokensParser.PropertyContext pContext)
					{
						if (Strings.EqualsIgnoreCase(pContext.Identifier()?.GetText(), tokenName))
						{
							tokenTree = childItem;
							return true;
						}
					}
				}

				return false;
			}

			/// <summary>
			/// Regenerates text from the current, possibly edited, token tree. This relies on
			/// Source converting to string.
			/// </summary>
			public string GetCurrentTokenSource()
			{
				var source = new Source();
				GetOriginalText(TokensContext, source);
				return source;
			}
		}
	}

}
