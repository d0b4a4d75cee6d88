/*
 * Defines the AuditLUW boolean setting as a singleton built in the static constructor. The nested
 * resolver derives a default from the active environment's generator instead of the property bag
 * it receives.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Entities;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using DeployToCloudProperty = LanviRa.Utils.PropertiesDefinition.DeployToCloudProperty;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public class AuditLUWProperty : AuditSettingsProperty<bool>
	{
		static AuditLUWProperty m_Instance;
		public static new AuditLUWProperty Instance { get { return m_Instance; } }
		public static new PropDefinition PropertyDefinition { get { return m_Instance.Definition; } }
		
		static AuditLUWProperty()
		{
			m_Instance = new AuditLUWProperty();
		}

		private class resolvers : IDefaultResolver, IResolver
		{
			/// <summary>
			/// Left empty because the default reads Context.ActiveEnvironment, not the passed bag.
			/// </summary>
			static string[] dependencies = new string[0];
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				var deployProp = DeployToCloudProperty.Instance;
				var deploy = deployProp.GetValue(Context.ActiveEnvironment.Generator.Properties) == Jalnora.Genexus.Common.Properties.CSHARP.DeployToCloud_Enum.True;
                // For example, DeployToCloud set to True yields false, and any other value yields
                // true.
                if (deploy)
                    value = false;
                else
                    value = true;
                
                // Returns true on both branches, so a default is always supplied.
                return true;
			}

			public string[] GetDependencies()
			{
				return dependencies;
			}
		}
	}
}
