/*
 * Builds each audited table's update-trigger name from a pattern string stored as a property. One
 * shared instance exposes the property definition. GetValue reads the pattern from a property bag
 * and swaps in the table name. The nested resolver's default is "<Table>UpdateTrigger", and it
 * accepts only non-empty strings.
 */
using System;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using LanviRa.Utils;
using Jalnora.Architecture.Common.Packages;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// Represents the trigger pattern for audited tables of type Update
	/// </summary>
	public class UpdateTriggerNameStructureProperty : Property<string>
	{
		#region instance
		/// <summary>
		/// Assigned in the static constructor only, so Instance and PropertyDefinition always refer
		/// to this one object.
		/// </summary>
		private static readonly UpdateTriggerNameStructureProperty m_UpdateTriggerNameStructureProperty;

		static UpdateTriggerNameStructureProperty()
		{
			m_UpdateTriggerNameStructureProperty = new UpdateTriggerNameStructureProperty();
		}

		/// <summary>
		/// Gets the singleton instance
		/// </summary>
		public static UpdateTriggerNameStructureProperty Instance
		{
			get
			{
				return m_UpdateTriggerNameStructureProperty;
			}
		}

		/// <summary>
		/// Devuelve la definición de la clase.	
		/// </summary>
		public static new PropDefinition PropertyDefinition
		{
			get
			{
                return Instance.Definition;
			}
		}

        #endregion

        public string GetValue(Jalnora.Common.Properties.IPropertyBag kbobject, Table table)
        {
            // Each "<Table>" is replaced case-sensitively with the table name. A table named
            // Product with the default pattern gives "ProductUpdateTrigger"; text without the
            // placeholder is returned unchanged.
            return GetValue(kbobject).Replace("<Table>", table.Name);
        }

        public class PropertyResolver : IDefaultResolver, IValidResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = "<Table>UpdateTrigger";
                return true;
            }

            public bool IsValid(Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
            {
                // Fails for non-strings and for null or empty strings.
                return (value is string && !String.IsNullOrEmpty((string)value));
            }

            public string[] GetDependencies()
            {
                // Neither rule depends on another property, hence ResolverHelper's empty list.
                return ResolverHelper.NoDependencies;
            }
        }
	}
}
