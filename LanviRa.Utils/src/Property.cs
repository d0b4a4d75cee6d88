/*
 * Wraps one named, typed value that lives in a property bag. The constructor builds a
 * PropDefinition from the class name and registers any resolvers and after-set handlers it finds
 * as nested classes. The accessors then read, write or reset the value in whichever bag is passed
 * in. The definition is shared state: Category, DefaultValue, attributes and the resolver
 * properties all edit it, so each change applies to every bag this property is used with.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;

namespace LanviRa.Utils
{
    /// <summary>
    /// A typed property. Its name is the class name without the "Property" suffix; resolvers are the
    /// nested classes of the concrete class that implement a resolver interface.
    /// </summary>
    public class Property<T>
    {
        protected Property() : this(null) { }

        /// <summary>
        /// Chains to the name constructor first, so the display name is written onto the definition
        /// that constructor has just created.
        /// </summary>
        protected Property(string name, string displayName) : this(name) { Definition.DisplayName = displayName; }

        protected Property(string name)
        {
            string className = GetType().Name;
            // With no explicit name, a class called ColorSchemeProperty yields ColorScheme. A
            // class named just Property keeps its full name, because the length check needs
            // something left after the suffix is removed.
            if (name == null)
                name = className.EndsWith("Property") && className.Length > "Property".Length ? className.Substring(0, className.Length - "Property".Length) : className;
            Definition = new PropDefinition(name, typeof(T));
            // GetNestedTypes on the runtime type scans the classes nested in the concrete
            // subclass.
            foreach (Type nested in GetType().GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Only concrete, closed nested types that have a parameterless constructor, of any
                // visibility, are instantiated; every other nested type is skipped without error.
                if (nested.IsAbstract || nested.ContainsGenericParameters || nested.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                    continue;
                if (typeof(IResolver).IsAssignableFrom(nested) || typeof(IValuesResolver).IsAssignableFrom(nested))
                    Definition.Resolvers.Add(Activator.CreateInstance(nested, true));
                // A nested type that is both a resolver and an after-set handler is created twice,
                // so each list holds its own instance.
                if (typeof(IAfterSetValueHandler).IsAssignableFrom(nested))
                    Definition.AfterSetValueHandlers.Add((IAfterSetValueHandler)Activator.CreateInstance(nested, true));
            }
        }

        protected static readonly string[] EmptyStringArray = new string[0];

        /// <summary>The model a property bag belongs to.</summary>
        protected static KBModel Model(IPropertyBag properties) => Jalnora.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties);

        public PropDefinition Definition { get; }
        public string Category { get => Definition.Category; set => Definition.Category = value; }
        public object DefaultValue { get => Definition.DefaultValue; set => Definition.DefaultValue = value; }
        public void AddAttribute(System.Attribute attribute) => Definition.Attributes.Add(attribute);
        public string Name => Definition.Name;
        public string DisplayName => Definition.DisplayName;
        public Type Type => typeof(T);

        public virtual T GetValue(IPropertyBag kbobject)
        {
            // When the bag has no definition under this name and still reports the default, the
            // value comes from the definition's default for that bag, converted to T; otherwise
            // the bag's stored value is returned.
            if (kbobject.GetPropertyDefinition(Name) == null && kbobject.IsPropertyDefault(Name))
                return PropertiesObject.Convert<T>(Definition.GetDefaultValue(kbobject));
            return kbobject.GetPropertyValue<T>(Name);
        }

        public virtual void SetValue(IPropertyBag kbobject, T value)
        {
            kbobject.SetPropertyValue(Name, value);
        }

        public void SetValueSilent(IPropertyBag kbobject, T value) { kbobject.SilentSetPropertyValue(Name, value); }
        public bool IsDefault(IPropertyBag kbobject) => kbobject.IsPropertyDefault(Name);
        public void Reset(IPropertyBag kbobject) { kbobject.ResetPropertyValue(Name); }
        public virtual bool IsVisible(IPropertyBag properties) => Definition.IsVisible(properties);

        /// <summary>The resolver that decides whether the property shows; always visible when none is given.</summary>
        public IVisibleResolver VisibleResolver
        {
            // The AlwaysVisible fallback is created anew on each read and never added to the
            // resolver list.
            get => Definition.Resolvers.OfType<IVisibleResolver>().FirstOrDefault() ?? new AlwaysVisible();
            // Removes every visible resolver before adding the new one, so at most one remains;
            // assigning null just clears them.
            set { Definition.Resolvers.RemoveAll(r => r is IVisibleResolver); if (value != null) Definition.Resolvers.Add(value); }
        }

        /// <summary>The resolver that lists the values the property takes; null when it takes any.</summary>
        public IValuesResolver ValuesResolver
        {
            get => Definition.Resolvers.OfType<IValuesResolver>().FirstOrDefault();
            // Same replace-all rule as VisibleResolver; assigning null leaves the property with no
            // value list.
            set { Definition.Resolvers.RemoveAll(r => r is IValuesResolver); if (value != null) Definition.Resolvers.Add(value); }
        }

        /// <summary>The model, object or knowledge base a property bag belongs to.</summary>
        public object Owner(IPropertyBag properties) => (properties as PropertiesObject)?.Owner;

        private class AlwaysVisible : IVisibleResolver
        {
            public string[] GetDependencies() => new string[0];
            public bool IsVisible(IPropertyBag properties) => true;
        }
        public string GetStringValue(XmlNode node) => node?.InnerText;
    }
}
