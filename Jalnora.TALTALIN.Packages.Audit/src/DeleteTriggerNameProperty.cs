/*
 * Exposes one shared string property and its resolvers: the default comes from a structure
 * property evaluated for the owning table against the audit settings instance, and only non-empty
 * strings are valid.
 */
using LanviRa.Utils;
using System;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Resolvers;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public class DeleteTriggerNameProperty : Property<String>
	{
		private static readonly DeleteTriggerNameProperty m_DeleteTriggerName;

		static DeleteTriggerNameProperty()
		{
			// Built once in the static constructor, so Instance and PropertyDefinition always
			// return this same object.
			m_DeleteTriggerName = new DeleteTriggerNameProperty();
		}

		public static DeleteTriggerNameProperty Instance
		{
			get { return m_DeleteTriggerName; }
		}

		public static PropDefinition PropertyDefinition
		{
			get
			{
				return DeleteTriggerNameProperty.Instance.Definition;
			}
		}

		public class PropertyResolvers :
			IDefaultResolver,
			IValidResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// A non-null bag object that is not a Table makes this cast throw.
				Table table = (Table)ResolverHelper.GetObject(properties);
				value = DeleteTriggerNameStructureProperty.Instance.GetValue(Jalnora.TALTALINAudit.Entities.Settings.Instance, table);

				// Reports success even if the looked-up value is null.
				return true;
			}

			public bool IsValid(IPropertyBag propertyBag, object value)
			{
				// Rejects null, non-string values and empty strings; whitespace-only strings pass.
				return value is String && !String.IsNullOrEmpty((String)value);
			}

			public string[] GetDependencies()
			{
				return ResolverHelper.NoDependencies;
			}
		}
	}
}
