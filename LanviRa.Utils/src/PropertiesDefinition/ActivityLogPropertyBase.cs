/*
 * Singleton property whose value is an ActivityLogValue, with no behaviour of its own.
 * ActivityLogProperty extends it with visibility and fallback rules.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;


namespace LanviRa.Utils.PropertiesDefinition
{
    public class ActivityLogPropertyBase : Property<ActivityLogValue>
    {
        private static readonly ActivityLogPropertyBase _instance = new ActivityLogPropertyBase();

        public static ActivityLogPropertyBase Instance => _instance;

        public static PropDefinition PropertyDefinition 
			=> (PropDefinition)Instance.Definition;
    }
}
