// Stand-in for the outside host IDE's SDK (properties): a property bag per object, with defaults
// and resolvers taken from the registered property definitions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Jalnora.Common.Properties
{
    public partial interface IResolver { }
    public partial interface IDefaultResolver { bool GetDefaultValue(IPropertyBag properties, out object value); }
    public partial interface IVisibleResolver { bool IsVisible(IPropertyBag properties); }
    public partial interface IValidResolver { bool IsValid(IPropertyBag propertyBag, object value); }
    public partial interface IReadOnlyResolver { }
    public partial interface IValuesResolver { IEnumerable<ValuesItem> GetValues(IPropertyBag properties); }


    /// <summary>Called by the bag after a property with this handler was set.</summary>
    public interface IAfterSetValueHandler { void OnAfterResetValueHandler(IPropertyBag properties, PropertyValueChangedArgs e); }

    public partial class ValuesItem
    {
        public ValuesItem(object value, string name) { Value = value; Name = name; }
        public object Value { get; }
        public string Name { get; }
    }

    /// <summary>One property: its name, type, default and resolvers.</summary>
    public partial class PropDefinition
    {
        public PropDefinition(string name, Type type) : this(name, type, null, null, DefaultOf(type)) { }
        public PropDefinition(string name, Type type, string category, string description, object defaultValue)
        {
            Name = name; Type = type; Category = category; Description = description; DefaultValue = defaultValue;
            DisplayName = name;
        }
        public string Name { get; }
        public string DisplayName { get; set; }
        public Type Type { get; }
        public string Category { get; set; }
        public string Description { get; set; }
        public object DefaultValue { get; set; }
        public List<object> Resolvers { get; } = new List<object>();

        public List<IAfterSetValueHandler> AfterSetValueHandlers { get; } = new List<IAfterSetValueHandler>();

        public object GetDefaultValue(IPropertyBag bag)
        {
            foreach (var resolver in Resolvers.OfType<IDefaultResolver>())
                if (resolver.GetDefaultValue(bag, out object value)) return value;
            return DefaultValue;
        }
        public bool IsValid(IPropertyBag bag, object value) => Resolvers.OfType<IValidResolver>().All(r => r.IsValid(bag, value));
        public bool IsVisible(IPropertyBag bag) => Resolvers.OfType<IVisibleResolver>().All(r => r.IsVisible(bag));

        /// <summary>As the host does, a text property with no default reads as empty text.</summary>
        internal static object DefaultOf(Type type) => type == typeof(string) ? "" : type != null && type.IsValueType ? Activator.CreateInstance(type) : null;
    }

    /// <summary>The property definitions of one kind of object.</summary>
    public partial class PropertiesDefinition
    {
        private readonly List<PropDefinition> items = new List<PropDefinition>();
        public PropertiesDefinition(string key) { Key = key; }
        public string Key { get; }
        public void Add(PropDefinition definition)
        {
            items.RemoveAll(d => string.Equals(d.Name, definition.Name, StringComparison.OrdinalIgnoreCase));
            items.Add(definition);
        }
        public PropDefinition GetPropDefinition(string name) => items.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
        public IEnumerable<PropDefinition> Definitions => items;
    }

    /// <summary>Registered property definitions, by definition key.</summary>
    public static class PropertiesDefinitions
    {
        private static readonly Dictionary<string, List<PropertiesDefinition>> registry = new Dictionary<string, List<PropertiesDefinition>>(StringComparer.OrdinalIgnoreCase);
        public static void Register(string key, PropertiesDefinition definition)
        {
            if (!registry.TryGetValue(key, out var list)) registry[key] = list = new List<PropertiesDefinition>();
            list.Add(definition);
        }
        public static IEnumerable<PropDefinition> All(string key) =>
            registry.TryGetValue(key ?? "", out var list) ? list.SelectMany(d => d.Definitions).ToList() : new List<PropDefinition>();

        public static PropDefinition Find(string key, string name)
        {
            return registry.TryGetValue(key ?? "", out var list) ? list.Select(d => d.GetPropDefinition(name)).LastOrDefault(d => d != null) : null;
        }
    }

    public partial interface IPropertyBag
    {
        T GetPropertyValue<T>(string name);
        void SetPropertyValue(string name, object value);
        void SilentSetPropertyValue(string name, object value);
        bool IsPropertyDefault(string name);
        void ResetPropertyValue(string name);
        PropDefinition GetPropertyDefinition(string name);
    }

    public partial class PropertyValueChangedArgs
    {
        public PropertyValueChangedArgs(string name, object value, object oldValue) { Name = name; Value = value; OldValue = oldValue; }
        public string Name { get; }
        public object Value { get; }
        public object OldValue { get; }
    }

    /// <summary>A bag of property values; a value never set reads as its definition's default.</summary>
    public partial class PropertiesObject : IPropertyBag
    {
        /// <summary>The model, object or knowledge base whose properties these are.</summary>
        public object Owner { get; protected set; }

        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, PropDefinition> local = new Dictionary<string, PropDefinition>(StringComparer.OrdinalIgnoreCase);

        public PropertiesObject() { }
        public PropertiesObject(string definitionKey) { DefinitionKey = definitionKey; }

        /// <summary>Key of the registered definitions this bag reads its defaults from.</summary>
        public string DefinitionKey { get; set; }
        public event EventHandler<PropertyValueChangedArgs> PropertyValueChanged;

        public void AddDefinition(PropDefinition definition) { local[definition.Name] = definition; }

        public virtual PropDefinition GetPropertyDefinition(string name)
        {
            if (local.TryGetValue(name, out var definition)) return definition;
            return PropertiesDefinitions.Find(DefinitionKey, name);
        }

        public IEnumerable<string> PropertyNames => values.Keys.ToList();

        /// <summary>The definitions of the properties this bag shows, each as GetPropertyDefinition finds it.</summary>
        public virtual IEnumerable<PropDefinition> Definitions =>
            local.Keys.Concat(PropertiesDefinitions.All(DefinitionKey).Select(d => d.Name)).Distinct(StringComparer.OrdinalIgnoreCase).Select(GetPropertyDefinition).ToList();

        public virtual object GetPropertyValue(string name)
        {
            var def = GetPropertyDefinition(name);
            // A value read as text from the knowledge-base file is handed out in its definition's type.
            if (values.TryGetValue(name, out var v))
                return v is string && def?.Type != null ? ConvertTo(def.Type, v) : v;
            return def?.GetDefaultValue(this);
        }

        public T GetPropertyValue<T>(string name) => Convert<T>(GetPropertyValue(name));

        public virtual void SetPropertyValue(string name, object value)
        {
            object old = GetPropertyValue(name);
            values[name] = value;
            var args = new PropertyValueChangedArgs(name, value, old);
            var def = GetPropertyDefinition(name);
            if (def != null)
                foreach (var h in def.AfterSetValueHandlers.ToList()) h.OnAfterResetValueHandler(this, args);
            PropertyValueChanged?.Invoke(this, args);
        }

        public void SilentSetPropertyValue(string name, object value) { values[name] = value; }
        public bool IsPropertyDefault(string name) => !values.ContainsKey(name);
        public void ResetPropertyValue(string name) { values.Remove(name); }

        public static T Convert<T>(object value) => value == null ? default(T) : (T)ConvertTo(typeof(T), value);

        /// <summary>A value in the given type: enums by name, types built from text, the rest by Convert.</summary>
        public static object ConvertTo(Type type, object value)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return value is string s ? Enum.Parse(target, s, true) : Enum.ToObject(target, value);
            if (value is string str)
            {
                var ctor = target.GetConstructor(new[] { typeof(string) });
                if (ctor != null) return ctor.Invoke(new object[] { str });
            }
            return System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The property bag of a model, object or knowledge base.</summary>
    public class PropertyManager : PropertiesObject
    {
        public PropertyManager(object owner, string definitionKey) : base(definitionKey) { Owner = owner; }
    }

}
