/*
 * Holds a table's insert trigger name as one string property whose default comes from the settings
 * object, evaluated for the table that owns the property bag. The nested resolver supplies that
 * default, accepts only non-empty strings and declares no dependencies.
 */
using System;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Resolvers;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// The name of a table's insert trigger; by default the settings' naming structure applied to the table.
	/// </summary>
	public class InsertTriggerNameProperty : Property<String>
	{
		private static readonly InsertTriggerNameProperty m_Instance = new InsertTriggerNameProperty();

		private InsertTriggerNameProperty() : base(Constants.INSERT_TRIGGER_NAME)
		{
		}

		public static InsertTriggerNameProperty Instance
		{
			get { return m_Instance; }
		}

		public static PropDefinition PropertyDefinition
		{
			get { return m_Instance.Definition; }
		}

		public class PropertyResolvers : IDefaultResolver, IValidResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The bag's owner must be a Table; any other object makes this cast throw.
				Table table = (Table)ResolverHelper.GetObject(properties);
				value = InsertTriggerNameStructureProperty.Instance.GetValue(Jalnora.TALTALINAudit.Entities.Settings.Instance, table);

				return true;
			}

			public bool IsValid(IPropertyBag propertyBag, object value)
			{
				// Null fails the type test, so both null and "" are rejected.
				return value is String && !String.IsNullOrEmpty((String)value);
			}

			public string[] GetDependencies()
			{
				return ResolverHelper.NoDependencies;
			}
		}
	}
}
