using System;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;


namespace LanviRa.Utils.PropertiesDefinition
{
	public class DefaultUxConfigurationProperty : Property<DefaultUXConfiguration>
	{
		private static readonly DefaultUxConfigurationProperty _instance = new DefaultUxConfigurationProperty();

		public static DefaultUxConfigurationProperty Instance => _instance;

		public static PropDefinition PropertyDefinition
			=> (PropDefinition)Instance.Definition;

		/// <summary>
		/// Responsive forms default to TALTALINFlat and others to TALTALINOrion. Without a model,
		/// it reports no default.
		/// </summary>
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			KBModel kbModel = KBObjectUtils.GetModel(properties);
			if (kbModel != null)
			{
				value = WebFormDefaultsProperty.IsResponsive(kbModel) ? DefaultUXConfiguration.TALTALINFlat : DefaultUXConfiguration.TALTALINOrion;
			}
			return value != null;
		}

		/// <summary>
		/// Case-insensitive enum parse. Unknown names map to TALTALINFlat only for
		/// "TALTALINFlatCompact", and otherwise, including null, to TALTALINOrion.
		/// </summary>
		public static DefaultUXConfiguration FromString(string themeName)
		{
			try
			{
				return (DefaultUXConfiguration)Enum.Parse(typeof(DefaultUXConfiguration), themeName, true);
			}
			catch (Exception)
			{
				return ((string.Compare(themeName, "TALTALINFlatCompact", true) == 0) ? DefaultUXConfiguration.TALTALINFlat : DefaultUXConfiguration.TALTALINOrion);
			}
		}

		private class defaultResolver : IDefaultResolver, IResolver
		{
			private readonly string[] _dependencies;

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				return Instance.GetDefaultValue(properties, out value);
			}

			public string[] GetDependencies()
			{
				return _dependencies;
			}

			/// <summary>
			/// The default depends on the Model property.
			/// </summary>
			public defaultResolver()
			{
				_dependencies = new string[] { "Model" };
			}
		}
	}
}
