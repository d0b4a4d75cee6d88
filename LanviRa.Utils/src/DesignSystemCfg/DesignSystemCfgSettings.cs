/*
 * Keeps a single cached DesignSystemConfigurationWizard, loaded lazily from the settings store and
 * written back by Save. The cache is dropped when a model is opened or ClearCache is called, so
 * the next Instance read loads again. LoadThemeSettings copies edited theme items into the cached
 * object, and Save persists them.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Common.Properties;
	using Jalnora.Genexus.Common.Helpers;
	using Jalnora.Genexus.Common.Images;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Genexus.Common.Objects.Patterns.ExtensionsSupport.RichConfiguration;
	using Jalnora.Genexus.Common.Resources;
	using Jalnora.Genexus.Common.Strategies;
	using Settings = Jalnora.Common.Properties.Settings;

	public class DesignSystemCfgSettings : VersionSettings
	{
		private static DesignSystemConfigurationWizard m_instance = null;
		private static DesignSystemCfgSettings m_settings = new DesignSystemCfgSettings();

		private DesignSystemCfgSettings()
			: base("DesignSystemConfigurationWizard")
		{
			// When Opened fires, the cache is dropped so the next Instance read loads from the
			// newly opened context.
			Context.Opened += delegate (KBModel Model)
			{
				m_instance = null;
			};
		}

		public static DesignSystemConfigurationWizard Instance
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = m_settings.GetSettings<DesignSystemConfigurationWizard>();
					if (m_instance == null)
					{
						m_instance = new DesignSystemConfigurationWizard();
					}
					else
					{
						// Loaded entries pass through FixReadValues and replace the lists. Only
						// LayoutElements is checked for null.
						m_instance.ColorScheme.ChangedColors = new List<HtmlColorMap>(m_instance.ColorScheme.ChangedColors.Select(x => x.FixReadValues()));

						if (m_instance.LayoutElements != null)
						{
							m_instance.LayoutElements = new List<DesignSystemConfigurationWizard.LayoutItem>(m_instance.LayoutElements.Select(x => x.FixReadValues()));
						}

						m_instance.SelectedSizes = new List<DesignSystemConfigurationWizard.SizableElement>(m_instance.SelectedSizes.Select(x => x.FixReadValues()));
					}
				}
				return m_instance;
			}
		}

		/// <summary>
		/// Copies theme properties into the stored settings. When changedOnly is true only
		/// changed properties are copied; otherwise every property is copied.
		/// </summary>
		public static void LoadThemeSettings(IEnumerable<SizableItem> SelectedSizes, bool changedOnly)
		{
			foreach (SizableItem element in SelectedSizes)
			{
				foreach (CfgProperty cfgProperty in element.CfgProperty.PropertiesToSet)
				{
					if (!changedOnly || cfgProperty.Changed())
					{
						DesignSystemConfigurationWizard.SizableElement mainSelEl = Instance.GetOrAddSizableElement(element.SelectorType, element.SelectorId, element.VariableId, cfgProperty.Type);
						mainSelEl.DefaultValueVariableId = element.DefaultValueVariableId;
						mainSelEl.CfgProperty = cfgProperty.Clone();
						// A property bound to a CSS variable is stored once with no name, and its
						// synched selectors are skipped. Otherwise each non-preview synched
						// selector gets its own entry with a separate clone, adapted by MapValues.
						if (cfgProperty.IsCssVariable(element.VariableId))
						{
							mainSelEl.Name = null;
						}
						else
						{
							foreach (SynchedSelector cl in element.SynchedSelectors(cfgProperty.Type).Where(x => !x.PreviewOnly))
							{
								DesignSystemConfigurationWizard.SizableElement selEl = Instance.GetOrAddSizableElement(cl.SelectorType, cl.SelectorId, element.VariableId, cl.PropertyType);
								selEl.DefaultValueVariableId = element.DefaultValueVariableId;
								selEl.CfgProperty = cfgProperty.Clone();
								selEl.MapValues(cl);
							}
						}
					}
				}
			}
		}

		public static void ClearCache()
		{
			m_instance = null;
		}

		/// <summary>
		/// Reading Instance reloads the stored settings if the cache was cleared.
		/// </summary>
		public static void Save()
		{
			m_settings.SetSettings<DesignSystemConfigurationWizard>(Instance);
		}
	}
}
