/*
 * Exposes the activity-log setting of a property bag through a singleton. GetValue reads the
 * stored value only when the property is visible, and otherwise reports Disabled. The nested
 * Resolver ties visibility and defaults to the model's activity-log settings. For pattern
 * instances, the default defers to the wrapped object's own value.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class ActivityLogProperty : ActivityLogPropertyBase
    {
        private static readonly ActivityLogProperty _instance = new ActivityLogProperty();

        public static ActivityLogProperty Instance => _instance;

        public static PropDefinition PropertyDefinition 
			=> (PropDefinition)Instance.Definition;

		public override ActivityLogValue GetValue(IPropertyBag kbobject)
        {
            ActivityLogValue? value = null;
            if (this.IsVisible(kbobject))
            {
                // Looks first under the property's own name. If nothing is stored there, it falls
                // back to the key equal to the enum type's name.
                value = kbobject.GetPropertyValue<ActivityLogValue?>(Instance.Name);
                if (!value.HasValue)
                {
                    value = kbobject.GetPropertyValue<ActivityLogValue>(nameof(ActivityLogValue));
                }
            }
            else
            {
                // A hidden property always yields Disabled, whatever is stored.
                value = ActivityLogValue.Disabled;
            }

            return value.Value;
        }

        public virtual bool IsVisible(IPropertyBag properties)
            => Instance.VisibleResolver.IsVisible(properties);

        private class Resolver : IVisibleResolver, IResolver, IDefaultResolver
        {
            static readonly string[] dependencies = new string[0];

			public string[] GetDependencies() 
				=> Resolver.dependencies;

			public bool IsVisible(IPropertyBag properties) 
				=> ActivityLog.GetActivityLogSettingsVisible((KBModel)ResolverHelper.GetModel(properties));

			public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                KBObject kBObject = ResolverHelper.GetObject(properties);
                // A pattern instance takes its default from the object it wraps, which calls back
                // into GetValue. If that object is null, the code falls through to the model-wide
                // setting. Both paths return true, so a default is always reported.
                if (kBObject is Jalnora.Packages.Patterns.Objects.PatternInstance)
                {
                    kBObject = ((Jalnora.Packages.Patterns.Objects.PatternInstance)kBObject).KBObject;
                    if (kBObject != null)
                    {
                        value = ActivityLogProperty.Instance.GetValue(kBObject);
                        return true;
                    }
                }

                value = ActivityLog.GetActivityLogSettingsValue((KBModel)ResolverHelper.GetModel(properties));
                return true;
            }
        }
    }
}
