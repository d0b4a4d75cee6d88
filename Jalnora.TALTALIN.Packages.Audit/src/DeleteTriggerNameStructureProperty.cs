/*
 * Builds each audited table's delete-trigger name from a pattern string stored as a property. One
 * shared instance exposes the property definition. The table-aware GetValue reads the stored
 * pattern from a property bag and substitutes the table name. The nested resolver supplies
 * "<Table>DeleteTrigger" as the default pattern and rejects empty values.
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
	/// Represents the trigger pattern for audited tables of type Delete
	/// </summary>
	public class DeleteTriggerNameStructureProperty : Property<string>
	{
		#region instance

		/// <summary>
		/// Assigned once in the static constructor; being readonly, it keeps Instance and
		/// PropertyDefinition tied to that same object.
		/// </summary>
		private static readonly DeleteTriggerNameStructureProperty m_DeleteTriggerNameStructureProperty;

		static DeleteTriggerNameStructureProperty()
		{
			m_DeleteTriggerNameStructureProperty = new DeleteTriggerNameStructureProperty();
		}

           /// <summary>
        /// Gets the singleton instance
        /// </summary>
		public static DeleteTriggerNameStructureProperty Instance
		{
			get
			{
				return m_DeleteTriggerNameStructureProperty;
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

        /// <summary>
        /// Every "&lt;Table&gt;" in the stored pattern is replaced, case-sensitively, by the
        /// table's name. With the default pattern and a table named Customer the result is
        /// "CustomerDeleteTrigger"; a pattern without the placeholder comes back unchanged.
        /// </summary>
        public string GetValue(Jalnora.Common.Properties.IPropertyBag kbobject, Table table)
        {
            return GetValue(kbobject).Replace("<Table>", table.Name);
        }

        public class PropertyResolver : IDefaultResolver, IValidResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = "<Table>DeleteTrigger";
                return true;
            }

            public bool IsValid(Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
            {
                // A value that is not a string, or is null or empty, is invalid, so the pattern
                // can never be blank.
                return (value is string && !String.IsNullOrEmpty((string)value));
            }

            public string[] GetDependencies()
            {
                // Uses ResolverHelper's shared empty list, since neither the default nor the check
                // reads any other property.
                return ResolverHelper.NoDependencies;
            }
        }
	}
}
