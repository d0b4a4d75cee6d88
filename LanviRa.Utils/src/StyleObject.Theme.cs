/*
 * Static helpers that each cast `object` arguments to concrete theme, CSS, regex, string and
 * entity types and forward to a single member, plus two predicate holders for matching palette
 * colors. `ColorReferenceEnumerator` is a hand-written iterator over the theme's color references.
 * It flattens each style into one or more `(name, ColorReference)` pairs: one pair for element
 * styles and `GxClassThemeStyle` styles, and one pair per comma-separated selector for
 * `ClassThemeStyle` styles. A wrong argument type in any helper fails at the cast with
 * `InvalidCastException`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Themes;
using Jalnora.Genexus.Common.Objects.Themes.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.ThemesManagement;

namespace LanviRa.Utils;

public partial class StyleObject
{
	public partial class ThemeStyleObject : InternalStyleObject
	{
		internal static void SetCssElementValue(object a, CssSelectorTypes selectorType, object b, object c, object e, object g)
		{
			((CSS)a).SetElementValue(selectorType, (string)b, (string)c, (CfgProperty)e, (string)g);
		}

		/// <summary>
		/// Advances the given `IEnumerator`; pair it with `DisposeObject` when the enumerator is
		/// also `IDisposable`.
		/// </summary>
		internal static bool MoveNextItem(object a)
		{
			return ((IEnumerator)a).MoveNext();
		}

		internal static void DisposeObject(object a)
		{
			((IDisposable)a).Dispose();
		}

		internal static object GetThemeStyles(object a)
		{
			return ((Theme)a).ThemeStyles;
		}

		internal static object GetThemeStyle(object a, object b)
		{
			return ((ThemeStylesPart)a).GetStyle((string)b);
		}

		/// <summary>
		/// Returns a `Match` even when nothing matches; callers check `IsGroupSuccess` before
		/// reading `Index` or `Length`.
		/// </summary>
		internal static object MatchRegex(object a, object b)
		{
			return Regex.Match((string)a, (string)b);
		}

		internal static bool IsGroupSuccess(object a)
		{
			return ((Group)a).Success;
		}

		internal static void SetThemeStyleName(object a, object b)
		{
			((ThemeStyle)a).Name = (string)b;
		}

		internal static object GetStyles(object a)
		{
			return ((ThemeStylesPart)a).Styles;
		}

		internal static object GetSizableElementCfgProperty(object a)
		{
			return ((Settings.DesignSystemConfigurationWizard.SizableElement)a).CfgProperty;
		}

		internal static void ApplyPropertyValue(object a, object b, object c, object e)
		{
			SetPropertyValue((PropertiesObject)a, (CfgProperty)b, (CfgProperty.DesignSystemOptionValue)c, (string)e);
		}

		internal static void SetDirty(object a, bool b)
		{
			((Entity)a).Dirty = b;
		}

		internal static bool IsColorChanged(object a)
		{
			return ((HtmlColorMap)a).ColorChanged;
		}

		internal static Color GetStoredColor(object a)
		{
			return ((HtmlColorMap)a).StoredColor;
		}

		internal static Color GetSelectedColor(object a)
		{
			return ((HtmlColorMap)a).SelectedColor;
		}

		internal static void ChangeImageColor(object a, Color fromColor, Color toColor, object b, object c)
		{
			ImageUtils.ChangeImageColor((Jalnora.Genexus.Common.Objects.Image)a, fromColor, toColor, (KBObjectReference)b, (KBModel)c);
		}

		internal static object GetOptionValue(object a)
		{
			return ((CfgProperty.DesignSystemOptionValue)a).Value;
		}

		internal static bool IsDefaultOption(object a)
		{
			return ((CfgProperty.DesignSystemOptionValue)a).IsDefault;
		}

		internal static CfgProperty.DelimitOptions GetValueIsDelimited(object a)
		{
			return ((CfgProperty)a).ValueIsDelimited;
		}

		/// <summary>
		/// C# string concatenation treats a null operand as empty, so `ConcatThree(null, "a", "b")`
		/// yields "ab".
		/// </summary>
		internal static object ConcatThree(object a, object b, object c)
		{
			return (string)a + (string)b + (string)c;
		}

		internal static object GetPropertyValueString(object a, object b)
		{
			return ((PropertiesObject)a).GetPropertyValueString((string)b);
		}

		internal static object GetCssProperty(object a, object b)
		{
			return CSS.GetProperty((string)a, (CfgProperty)b);
		}

		internal static int GetCaptureIndex(object a)
		{
			return ((Capture)a).Index;
		}

		/// <summary>
		/// An index outside 0..Length-1 throws `IndexOutOfRangeException`.
		/// </summary>
		internal static char GetCharAt(object a, int b)
		{
			return ((string)a)[b];
		}

		/// <summary>
		/// `Substring` throws `ArgumentOutOfRangeException` when start plus length passes the end
		/// of the string.
		/// </summary>
		internal static object SubstringOf(object a, int b, int c)
		{
			return ((string)a).Substring(b, c);
		}

		internal static int GetCaptureLength(object a)
		{
			return ((Capture)a).Length;
		}

		internal static object SubstringFrom(object a, int b)
		{
			return ((string)a).Substring(b);
		}

		internal static bool IsCustomProperty(object a)
		{
			return ((CfgProperty)a).IsCustomProperty;
		}

		internal static void ApplyCustomPropertyValue(object a, object b, object c, object e)
		{
			SetCustomPropertyValue(a, b, c, e);
		}

		internal static object GetClassPropertyName(object a)
		{
			return ((CfgProperty)a).ClassPropertyName;
		}

		internal static void ResetProperty(object a, object b)
		{
			((PropertiesObject)a).ResetProperty((string)b);
		}

		internal static object GetPropertyValueFromString(object a, object b, object c)
		{
			return ((PropertiesObject)a).GetPropertyValueFromString((string)b, (string)c);
		}

		internal static void SetPropertyObjectValue(object a, object b, object c)
		{
			((PropertiesObject)a).SetPropertyValue((string)b, c);
		}

		internal static bool IsNullOrWhiteSpace(object a)
		{
			// True for null, for empty strings and for strings of only whitespace.
			return string.IsNullOrWhiteSpace((string)a);
		}

		internal static object GetCssPropertyName(object a)
		{
			return ((CfgProperty)a).CssPropertyName;
		}

		internal static object ConcatAll(object a)
		{
			// Null elements in the array are treated as empty; a null array throws
			// `ArgumentNullException`.
			return string.Concat((string[])a);
		}

		internal static object GetThemeColors(object a)
		{
			return ((ColorPalette)a).ThemeColors;
		}

		internal static object GetThemeColor(object a, object b)
		{
			return ThemeColor.Get((KBModel)a, (string)b);
		}

		internal static void SetEntityName(object a, object b)
		{
			((Entity)a).Name = (string)b;
		}

		internal static void SaveEntity(object a)
		{
			((Entity)a).Save();
		}

		internal static int GetEntityId(object a)
		{
			return ((Entity)a).Id;
		}

		internal static object GetEntityName(object a)
		{
			return ((Entity)a).Name;
		}

		internal static void SetPaletteColor(object a, object b)
		{
			((PaletteColor)a).Color = (ColorType2)b;
		}

		internal static object GetDefaultColorState(object a)
		{
			return ((HtmlColorMap)a).GetDefaultColorState();
		}

		internal static object GetPreviewStaticMaps()
		{
			return LanviRaPreviewProvider.PreviewStaticMaps;
		}

		internal static bool IsDirty(object a)
		{
			return ((Entity)a).Dirty;
		}

		internal static object GetQualifiedName(object a)
		{
			return ((KBObject)a).QualifiedNameString;
		}

		/// <summary>
		/// Holds the color name for a predicate, so a palette search can test each `PaletteColor`
		/// against one captured name.
		/// </summary>
		internal sealed class PaletteColorNameMatch
		{
			public string colorName;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool Matches(PaletteColor x)
			{
				// Case-insensitive compare using the current culture; `Matches` is true only when
				// `Compare` returns 0.
				return string.Compare((string)GetPaletteColorName(x), colorName, ignoreCase: true) == 0;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetPaletteColorName(object a)
			{
				return ((PaletteColor)a).Name;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int CompareNames(object a, object b, bool c)
			{
				return string.Compare((string)a, (string)b, c);
			}
		}

		/// <summary>
		/// Captures one `HtmlColorMap` so palette colors and style tuples can be tested against its
		/// `Name`.
		/// </summary>
		internal sealed class HtmlColorMapMatch
		{
			public HtmlColorMap htmlColorMap;

			public Func<(string, ThemeStyle, string), bool> styleMatch;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool IsPaletteColorOfMap(PaletteColor x)
			{
				// Plain `==` here is ordinal and case-sensitive, unlike `IsStyleOfMap`, which
				// ignores case.
				return AreEqual(GetPaletteColorName(x), htmlColorMap.Name);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool IsStyleOfMap((string, ThemeStyle, string) x)
			{
				return Strings.EqualsIgnoreCase(x.Item1, htmlColorMap.Name);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetPaletteColorName(object a)
			{
				return ((PaletteColor)a).Name;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool AreEqual(object a, object b)
			{
				return (string)a == (string)b;
			}
		}

		internal sealed partial class ColorReferenceEnumerator : IEnumerable<(string, ColorReference)>, IEnumerable, IEnumerator<(string, ColorReference)>, IDisposable, IEnumerator
		{
			/// <summary>
			/// 0 means not started, -1 finished, -3 running with `styleEnumerator` open, 1 and 2
			/// just yielded a single-style reference, 3 just yielded one selector of a class
			/// style's list.
			/// </summary>
			private int state;

			private (string, ColorReference) current;

			/// <summary>
			/// Thread that created the instance, recorded in the constructor.
			/// </summary>
			private int initialThreadId;

			private Theme Theme;
			/// <summary>
			/// Public input field; `MoveNext` reads the private `Theme` field when it opens the
			/// style enumeration.
			/// </summary>
			public Theme themeArgument;

			private IEnumerator<(string, ThemeStyle, string)> styleEnumerator;

			private (string, ThemeStyle, string) styleReference;

			/// <summary>
			/// Selector type for the first entry of a class style's list, as reported by
			/// `GetStyleSelector`.
			/// </summary>
			private CssSelectorTypes firstSelectorType;

			private bool isFirstSelector;

			/// <summary>
			/// Non-null only while a class style's selectors are being yielded one per `MoveNext`
			/// call.
			/// </summary>
			private string[] selectors;

			private int selectorIndex;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			public ColorReferenceEnumerator(int state)
			{
				this.state = state;
				initialThreadId = Environment.CurrentManagedThreadId;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			void IDisposable.Dispose()
			{
				int currentState = state;
				// Only states -3 and 1 to 3 can have `styleEnumerator` open, so only those release
				// it.
				if (currentState == -3 || (currentState >= 1 && currentState <= 3))
				{
					ReleaseStyleEnumerator();
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			bool IEnumerator.MoveNext()
			{
				// Set on every normal return; if an exception escapes instead, the `finally` block
				// disposes the iterator and its inner enumerator.
				bool handled = false;
				try
				{
					switch (state)
					{
					case 0:
						state = -1;
						// State -1 during this call means that a throw from `GetColorReferences`
						// leaves nothing open to dispose.
						styleEnumerator = LanviRa.Utils.ThemesManagement.Helpers.GetColorReferences(Theme).GetEnumerator();
						state = -3;
						break;
					case 1:
					case 2:
						state = -3;
						// Resuming after a single-style yield; clearing the tuple lets the loop
						// fetch the next style.
						styleReference = default((string, ThemeStyle, string));
						break;
					case 3:
						state = -3;
						// Resuming after yielding one selector, so the loop continues with the
						// next entry in `selectors`.
						selectorIndex++;
						break;
					default:
						// States -1 and -3 and any others end enumeration, so calls after
						// completion keep returning false.
						handled = true;
						return false;
					}
					while (true)
					{
						if (selectors != null)
						{
							if (selectorIndex < selectors.Length)
							{
								string selector = (string)MlL2CG5ENY1ICslusAA(selectors[selectorIndex]);
								CssSelectorTypes selectorType;
								// The first entry takes the type from `GetStyleSelector`. Later
								// entries are classified by a leading dot: ".title" becomes Class
								// "title", while "span" stays Element.
								if (isFirstSelector)
								{
									selectorType = firstSelectorType;
									isFirstSelector = false;
								}
								else if (selector[0] != '.')
								{
									selectorType = CssSelectorTypes.Element;
								}
								else
								{
									selectorType = CssSelectorTypes.Class;
									selector = selector.Substring(1);
								}
								current = (styleReference.Item1, new ColorReference(selector, styleReference.Item3)
								{
									ElementType = selectorType
								});
								state = 3;
								handled = true;
								return true;
							}
							// List exhausted; dropping `selectors` makes the loop read the next
							// style from `styleEnumerator`.
							selectors = null;
							styleReference = default((string, ThemeStyle, string));
						}
						// No more styles: the inner enumerator is released and nulled, and the
						// state becomes -1.
						if (!styleEnumerator.MoveNext())
						{
							ReleaseStyleEnumerator();
							styleEnumerator = null;
							handled = true;
							return false;
						}
						styleReference = styleEnumerator.Current;
						// The type tests run in order `GxClassThemeStyle`, `ElementThemeStyle`,
						// `ClassThemeStyle`, so the first match decides how a style is expanded.
						if (styleReference.Item2 is GxClassThemeStyle)
						{
							// Yields a single reference. State 1 makes the next call clear
							// `styleReference` before reading on.
							current = (styleReference.Item1, new ColorReference((string)pB4jVT5TqKjnHLyJuvM(styleReference.Item2), styleReference.Item3));
							state = 1;
							handled = true;
							return true;
						}
						if (styleReference.Item2 is ElementThemeStyle)
						{
							GetStyleSelector(styleReference, out string styleSelector, out CssSelectorTypes styleType);
							current = (styleReference.Item1, new ColorReference(styleSelector, styleReference.Item3)
							{
								ElementType = styleType
							});
							state = 2;
							handled = true;
							return true;
						}
						if (styleReference.Item2 is ClassThemeStyle)
						{
							// Yields nothing yet; it loads the selector list and loops back so
							// that the first selector is yielded at once.
							GetStyleSelector(styleReference, out string selectorList, out firstSelectorType);
							isFirstSelector = true;
							// Splits on commas without trimming: "h1,.title" becomes ["h1",
							// ".title"], and each entry is yielded on its own call.
							selectors = selectorList.Split(',');
							selectorIndex = 0;
						}
						else
						{
							// Styles of any other kind produce no reference and are skipped.
							styleReference = default((string, ThemeStyle, string));
						}
					}
				}
				finally
				{
					// Reached on an exception. The inner enumerator is disposed only if the state
					// shows it may be open.
					if (!handled)
					{
						((IDisposable)this).Dispose();
					}
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void ReleaseStyleEnumerator()
			{
				// Setting -1 before disposing makes later `MoveNext` and `Dispose` calls do
				// nothing.
				state = -1;
				if (styleEnumerator != null)
				{
					styleEnumerator.Dispose();
				}
			}
		}
	}
}
