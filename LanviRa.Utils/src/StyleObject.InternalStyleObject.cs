/*
 * Provides the shared base for style objects. It lazily loads and caches a style's CSS text and
 * parsed CSS, and applies color mappings to the style and to its images. Subclasses supply the
 * format-specific work through the abstract members, such as writing a color into the CSS or
 * updating one image. The cached text and parsed CSS stay until ClearCssCache drops both and fires
 * the change callback, so later reads reload from the model. Image updates import each image's
 * definition from an export file, pick a color, and save an image only when the subclass reports
 * that its color changed.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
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
    public abstract partial class InternalStyleObject
    {
      /// <summary>
      /// Optional callback raised by ClearCssCache after the caches are dropped; when it is null,
      /// nobody is notified.
      /// </summary>
      public BaseObjectChanged BaseObjectChangedMethod;

      /// <summary>
      /// Fallback CSS that CssText uses when there is no KB object or the model has no properties
      /// object for it.
      /// </summary>
      public string StaticCssText;

      /// <summary>
      /// Both caches are filled on first read and reset together in ClearCssCache, so the parsed
      /// CSS never outlives the text it came from.
      /// </summary>
      private string m_CssText;
      private CSS m_css;

      protected readonly KBObject m_kbobject;

      protected readonly KBModel Model;

      public abstract List<string> StyleFonts { get; }

      public abstract void SetColorValueInCss(CSS css, string colorName, string colorValue);
      public abstract void SetElementValueInCss(CSS css, CssSelectorTypes selectorType, string selectorId, string variableId, CfgProperty cfgProperty, string value);
      public abstract IEnumerable<PreviewColor> AvailableColors { get; }
      public abstract void SetPropertyValue(SizableElement item, CfgProperty.DesignSystemOptionValue optionValue);
      protected abstract bool SetColorValue(HtmlColorMap colorValue, bool resetStyle);
      public abstract void InitializeCfgProperty(CfgProperty cfgProperty, CssSelectorTypes selectorType, string selectorId, string variableId, string defaultValueVariableId);
      public abstract string ReadonlyClassName(string className);
      public abstract string ReadonlyCssAttribute();
      public abstract string GetTokenValueFromCss(string tokenSet, string variableId);
      public abstract string ColorVariableName(string colorName);
      public abstract void Save();
      public abstract bool UpdateImageColor(Jalnora.Genexus.Common.Objects.Image img, HtmlColorMap htmlColorMap, ThemeWebReference styleObjectReference);

      internal string CssText
      {
        get
        {
          // Null marks an empty cache, so the text is read once and reused until ClearCssCache
          // runs.
          if (m_CssText == null)
          {
            if (m_kbobject == null || Model.GetPropertiesObject(m_kbobject.Guid) == null)
            {
              m_CssText = StaticCssText;
            }
            else
            {
              // The CSS text is kept under the "CSS" property of the object's properties entry in
              // the model.
              m_CssText = (string)Model.GetPropertiesObject(m_kbobject.Guid).GetPropertyValue("CSS");
            }
          }
          return m_CssText;
        }
      }

      internal CSS CSS
      {
        get
        {
          if (m_css == null)
          {
            // Parsed from CssText, so reading CSS also fills the text cache.
            m_css = new CSS(CssText);
          }
          return m_css;
        }
      }
      
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void ClearCssCache()
      {
        m_css = null;
        m_CssText = null;
        // Copying to a local means the null check and the call use the same delegate, even if the
        // field changes in between.
        var callback = BaseObjectChangedMethod;
        if (callback == null)
        {
          return;
        }
        callback();
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool UpdateColors(Dictionary<string, HtmlColorMap> colorMapping, bool resetStyle)
      {
        var result = false;
        foreach (var mapping in colorMapping)
        {
          if (!mapping.Equals(default(KeyValuePair<string, HtmlColorMap>)))
          {
            // SetColorValue runs before the OR, so every entry is applied even after an earlier
            // one has already reported a change.
            bool changed = SetColorValue(mapping.Value, resetStyle);
            result = result || changed;
          }
        }

        return result;
      }

      public bool UpdateImagesColor(IEnumerable<ImageDescription> images, Dictionary<string, HtmlColorMap> colorSchemeColors, ImportExport.Xpz imagesSource)
      {
        var result = false;
        // The reference and the theme are looked up once and shared by every image in the loop.
        var styleObjectReference = new ThemeWebReference(m_kbobject);
        var dscTheme = DesignSystemCfg.DesignSystemCfg.GetTheme(m_kbobject.QualifiedNameString);        
        foreach (var image in images)
        {
          // Images whose color name is not in the scheme are skipped silently, while a listed
          // image missing from the model only produces a warning.
          if (colorSchemeColors.ContainsKey(image.ColorName))
          {
            var genexusImage = Jalnora.Genexus.Common.Objects.Image.Get(Model, image.Name);
            if (genexusImage == null)
            {
              TALTALINOutput.Warning("Image '" + image.Name + "', defined in DSC wizard metadata, does not exist.", null);
              continue;
            }
            var htmlColorMap = colorSchemeColors[image.ColorName];
            var defXml = imagesSource.GetObjectXml(genexusImage.QualifiedName, genexusImage.Type);
            if (defXml != null)
            {
              ImportExport.ImportInObject(defXml.OuterXml, ImportExport.DefaultImportOptions, genexusImage);
              // Find returns null when no scheme is named "Light", and the map is then used as is.
              var lightScheme = dscTheme.ActualColorSchemes.Find(s => s.Name == "Light");
              if (lightScheme != null)
              {
                var currentSchemeColor = lightScheme.GetSchemeColor(htmlColorMap.Name);
                // The map is cloned before its stored value is replaced with the Light scheme's
                // color, so the shared entry in colorSchemeColors stays unchanged for later
                // images.
                htmlColorMap = htmlColorMap.Clone();
                htmlColorMap.UpdateStoredValue(currentSchemeColor);
              }
            }
            else
            {
              TALTALINOutput.Warning(string.Format("Image \"{0}\" not found in \"{1}\". Its color may not be properly updated.", genexusImage.QualifiedName, imagesSource.FullXpzFileName), null);
            }
            //update the definition to know the color. and save it.
            var upd = UpdateImageColor(genexusImage, htmlColorMap, styleObjectReference);
            // The image is marked dirty and saved only when the subclass reports that its color
            // changed.
            if (upd)
            {
              TALTALINOutput.Message(string.Format("Image \"{0}\" color updated.", genexusImage.QualifiedName));
              genexusImage.Dirty = true;
              genexusImage.Save();
            }            
            result |= upd;
          }
        }

        return result;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
        protected InternalStyleObject(KBModel model) 
      {
        Model = model;
      }
    }
  }
}
