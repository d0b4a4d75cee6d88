/*
 * Wraps a Theme or DesignSystem KB object behind one style API, picking the matching internal
 * implementation in the constructor and forwarding most calls to it. Static helpers look up style
 * objects by name, either for a given style type or by trying Theme before DesignSystem, and find
 * the first default theme present in a model. Font lists merge the style's own fonts with the
 * configured extra fonts. Class updates choose which option values to apply depending on whether
 * the style is being reset.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using Settings.DesignSystemConfigurationWizard;

namespace LanviRa.Utils
{
  public partial class StyleObject
  {
    /// <summary>
    /// Object class ids of the two KB object kinds the constructor accepts.
    /// </summary>
    public static readonly System.Guid[] Types = new System.Guid[] { ObjClass.Theme, ObjClass.DesignSystem };

    private readonly InternalStyleObject m_styleObject;

    public readonly KBObject KBObject;

    public static KBObject GetKBObject(KBModel model, StyleTypes styleType, string styleName)
    {
      KBObject result;
      if (styleType == StyleTypes.DesignSystem)
      {
        result = DesignSystem.Get(model, new QualifiedName(styleName));
      }
      else
      {
        result = Theme.Get(model, styleName);
      }
      return result;
    }

    /// <summary>
    /// When both kinds share a name, the Theme wins because it is looked up first; the result is
    /// null when neither exists.
    /// </summary>
    public static KBObject GetKBObject(KBModel model, string styleName)
    {
      KBObject kBObject = Theme.Get(model, styleName);
      if (kBObject == null)
      {
        kBObject = DesignSystem.Get(model, new QualifiedName(styleName));
      }
      return kBObject;
    }

    public BaseObjectChanged BaseObjectChangedMethod
    {
      get { return m_styleObject.BaseObjectChangedMethod; }
      set { m_styleObject.BaseObjectChangedMethod = value;  }
    }

    public StyleObject(KBObject value)
    {
      KBObject = value;
      DesignSystem designSystem;
      Theme theme;
      // Any object that is neither a DesignSystem nor a Theme, including null, ends in the
      // exception below.
      if ((designSystem = KBObject as DesignSystem) != null)
      {
        m_styleObject = new DesignSystemStyleObject(designSystem);
      }
      else if ((theme = KBObject as Theme) != null)
      {
        m_styleObject = new ThemeStyleObject(theme);
      }
      else
      {
        throw new System.ArgumentOutOfRangeException("A style object must be a Theme or a DesignSystem.");
      }
    }

    public StyleObject(KBObject value, string staticCssText)
      : this(value)
    {
      // Set after construction, so CssText falls back to this text only when no properties object
      // is found and the text was not cached yet.
      m_styleObject.StaticCssText = staticCssText;
    }

    public string QualifiedNameString
    {
      get { return KBObject.QualifiedNameString; }
    }

    public List<string> StyleFonts
    {
      get
      {
        // A copy is built, so adding extra fonts and sorting never changes the list held by the
        // internal style object.
        var styleFonts = new List<string>(m_styleObject.StyleFonts);
        if (DesignSystemCfg.DesignSystemCfg.Instance.AdditionalFonts != null)
        {
          foreach (var fontName in DesignSystemCfg.DesignSystemCfg.Instance.AdditionalFonts.Select(additionalFont => additionalFont.GxName))
          {
            styleFonts.Add(fontName);
          }
        }
        // Sorted with the default string comparer, mixing style fonts and extra fonts; duplicates
        // are kept.
        styleFonts.Sort();
        return styleFonts;
      }
    }

    public string ReadonlyClassName(string className)
    {
      return m_styleObject.ReadonlyClassName(className);
    }

    public string ReadonlyCssAttribute()
    {
      return m_styleObject.ReadonlyCssAttribute();
    }

    public string GetTokenValue(string tokenSet, string variableId)
    {
      // A missing token set or variable id yields null without reaching the internal object.
      if (tokenSet == null || variableId == null)
      {
        return null;
      }
      return m_styleObject.GetTokenValueFromCss(tokenSet, variableId);
    }

    public string ColorValue(string colorName)
    {
      return m_styleObject.ColorValue(colorName);
    }

    public string ColorVariableName(string colorName)
    {
      return m_styleObject.ColorVariableName(colorName);
    }

    public void InitializeCfgProperty(CfgProperty cfgProperty, CssSelectorTypes selectorType, string selectorId, string variableId, string defaultValueVariableId)
    {
      m_styleObject.InitializeCfgProperty(cfgProperty, selectorType, selectorId, variableId, defaultValueVariableId);
    }

    public IEnumerable<PreviewColor> AvailableColors
    {
      get
      {
        return m_styleObject.AvailableColors;
      }
    }

    public void SetColorValueInCss(CSS css, string colorName, string colorValue)
    {
      m_styleObject.SetColorValueInCss(css, colorName, colorValue);
    }

    public void SetCssElementValue(CSS css, CssSelectorTypes selectorType, string selectorId, string variableId, CfgProperty cfgProperty, string value)
    {
      m_styleObject.SetElementValueInCss(css, selectorType, selectorId, variableId, cfgProperty, value);
    }

    public bool UpdateColors(Dictionary<string, HtmlColorMap> colorMapping, bool resetStyle)
    {
      return m_styleObject.UpdateColors(colorMapping, resetStyle);
    }

    public bool UpdateClasses(IEnumerable<SizableElement> sizableElements, bool resetStyle)
    {
      var changed = false;
      foreach (var sizableElement in sizableElements)
      {
        // With resetStyle, only options that have a reset type are used; otherwise only those with
        // an apply type. For example, an option with ResetType None and an apply type set is
        // applied on a normal update but skipped on a reset.
        foreach (var optionValue in sizableElement.CfgProperty.OptionValues.Where(o => (resetStyle && o.ResetType != CfgProperty.DesignSystemOptionValue.ResetTypes.None) || (!resetStyle && o.ApplyType != CfgProperty.DesignSystemOptionValue.ApplyTypes.None)))
        {
          m_styleObject.SetPropertyValue(sizableElement, optionValue);
          // Turns true as soon as any option is passed on, whether or not the value actually
          // differed; an empty input gives false.
          changed = true;
        }
      }
      return changed;
    }

    public void UpdateImagesColor(IEnumerable<ImageDescription> images, Dictionary<string, HtmlColorMap> colorSchemeColors,
      ImportExport.Xpz imagesSource)
    {
      m_styleObject.UpdateImagesColor(images, colorSchemeColors, imagesSource);
    }

    public string CssText
    {
      get { return m_styleObject.CssText; }
    }

    public void Save()
    {
      m_styleObject.Save();
    }

    public static ThemeWebReference GetDefaultStyleReference(KBModel model)
    {
      var defaultStyleNames = Constants.DefaultThemes.OrionThemes;
      // Names are tried in array order and the first one found in the model wins; the result is
      // null if none exists.
      for (int i = 0; i < defaultStyleNames.Length; i++)
      {
        string styleName = defaultStyleNames[i];
        KBObject defaultStyle = GetKBObject(model, styleName);
        if (defaultStyle != null)
        {
          return new ThemeWebReference(defaultStyle);
        }
      }
      return null;
    }
  }
}
