/*
 * Exposes the activity-log setting as one shared instance that defaults to Enabled. The nested
 * resolver makes it visible only when the knowledge base role property is Logged or AllRoles, and
 * GetValue reports Disabled whenever it is hidden.
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Common.Diagnostics;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public class ActivityLogProperty : ActivityLogPropertyBase
	{
		public static new ActivityLogProperty Instance { get { return m_Instance; } }
		public static new PropDefinition PropertyDefinition { get { return m_Instance.Definition; } }
			
		private ActivityLogProperty() : base()
		{
			this.DefaultValue = ActivityLogValue.Enabled;
			this.VisibleResolver = new Resolver();
		}
		private class Resolver : IVisibleResolver, IResolver
		{
			/// <summary>
			/// Filled once by the static constructor with the role property's name, so the role
			/// property is the only declared dependency of the visibility rule.
			/// </summary>
			private static readonly string[] dependencies;

			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				ActivityLogKnowledgebaseRole value = ActivityLogKbRoleProperty.Instance.GetValue(properties);
				// Every other role hides the setting.
				return value == ActivityLogKnowledgebaseRole.Logged || value == ActivityLogKnowledgebaseRole.AllRoles;
			}

			static Resolver()
			{
				dependencies = new string[] { ActivityLogKbRoleProperty.Instance.Name };
			}
		}
			
		public override ActivityLogValue GetValue(IPropertyBag kbobject)
		{
			// A hidden setting ignores any stored value, so a saved Enabled still reads as
			// Disabled.
			if (!this.IsVisible(kbobject))
				return ActivityLogValue.Disabled;
			return base.GetValue(kbobject);
		}
		public bool IsVisible(IPropertyBag properties)
		{
			return VisibleResolver.IsVisible(properties);
		}

		static readonly ActivityLogProperty m_Instance = new ActivityLogProperty();
	}
}
