/*
 * Declares a boolean property through two separate instances in the same compatibility category.
 * Instance and PropertyDefinition expose the first instance, and PreferenceDefinition exposes the
 * second. The nested resolver supplies both the default and the visibility. On the audit Settings
 * object itself the default is false. On any other object it is whatever value the Settings
 * singleton holds, if that singleton exists. The option is visible only when the knowledge-base
 * role check passes, and then always on Settings, on a transaction only while its audit-update
 * property is true, and on nothing else.
 */
using System.Runtime.CompilerServices;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Resolvers;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public partial class AuditUnchangedUpdatesProperty : Property<bool>
	{
		private static AuditUnchangedUpdatesProperty m_AuditUnchangedUpdates;
		private static AuditUnchangedUpdatesProperty m_AuditUnchangedUpdatesPreference;

		public static AuditUnchangedUpdatesProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_AuditUnchangedUpdates; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static AuditUnchangedUpdatesProperty()
		{
			m_AuditUnchangedUpdates = new AuditUnchangedUpdatesProperty();
			m_AuditUnchangedUpdates.Category = Constants.AuditPreferencesCompatibilityCategory;

			m_AuditUnchangedUpdatesPreference = new AuditUnchangedUpdatesProperty();
			m_AuditUnchangedUpdatesPreference.Category = Constants.AuditPreferencesCompatibilityCategory;
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_AuditUnchangedUpdates.Definition; }
		}

		public static PropDefinition PreferenceDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_AuditUnchangedUpdatesPreference.Definition; }
		}

		private partial class AuditEmptyUpdatesDefaultResolver : IVisibleResolver, IDefaultResolver
		{
			/// <summary>
			/// Names of the two properties that visibility reads, taken from their shared instances
			/// when this type first initializes.
			/// </summary>
			private static string[] dependencies;

			[MethodImpl(MethodImplOptions.NoInlining)]
			static AuditEmptyUpdatesDefaultResolver()
			{
				dependencies = new string[] { AuditUpdateProperty.Instance.Name, KnowledgeBaseRoleProperty.Instance.Name };
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Tested before the singleton lookup, so the Settings object gets a fixed false
				// rather than a value read back from Settings.
				if (ResolverHelper.GetObject(properties) is Jalnora.TALTALINAudit.Entities.Settings)
				{
					value = false;
					return true;
				}

				Jalnora.TALTALINAudit.Entities.Settings settings = Jalnora.TALTALINAudit.Entities.Settings.Instance;
				// With no Settings singleton, the method returns false and value is null, meaning
				// no default is supplied.
				if (settings != null)
				{
					value = AuditUnchangedUpdatesProperty.Instance.GetValue(settings);
					return true;
				}

				value = null;
				return false;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				return dependencies;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool IsVisible(IPropertyBag properties)
			{
				// The role check comes first and overrides every object-specific rule below.
				if (!KnowledgeBaseRoleProperty.IsVisibleWhenAuditedRole.IsVisible(properties))
				{
					return false;
				}

				// A direct cast, so the resolved object must be a KBObject or this throws.
				KBObject obj = (KBObject)ResolverHelper.GetObject(properties);
				if (obj is Jalnora.TALTALINAudit.Entities.Settings)
				{
					return true;
				}

				if (obj is Transaction)
				{
					// On a transaction, the update-auditing flag decides, so turning that flag off
					// hides this option.
					return AuditUpdateProperty.Instance.GetValue(properties);
				}

				return false;
			}
		}
	}
}
