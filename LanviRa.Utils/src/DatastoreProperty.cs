using Jalnora.Common.Properties;

namespace LanviRa.Utils
{
    /// <summary>
    /// A property of a data store; Value reads it from the current model's default data store.
    /// </summary>
    public class DatastoreProperty<T> : Property<T>
    {
        public T Value => GetValue(Context.DefaultDataStore.Properties);
    }
}
