// Stand-in for Microsoft.Web.Administration (the IIS configuration API; no IIS and no served
// package here): a server manager that reads application pools from an applicationHost.config
// file, named by the MWA_APPHOST_CONFIG setting; without one there are no pools.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public enum ProcessModelIdentityType { LocalSystem, LocalService, NetworkService, SpecificUser, ApplicationPoolIdentity }

    public class ConfigurationAttribute
    {
        internal ConfigurationAttribute(object value) { Value = value; }
        public object Value { get; }
    }

    public class ConfigurationElement
    {
        protected readonly XElement element;
        internal ConfigurationElement(XElement element) { this.element = element; }
        public ConfigurationAttributeCollection Attributes => new ConfigurationAttributeCollection(element);
        public ConfigurationChildElementCollection ChildElements => new ConfigurationChildElementCollection(element);
    }

    public class ConfigurationAttributeCollection
    {
        private readonly XElement element;
        internal ConfigurationAttributeCollection(XElement element) { this.element = element; }
        public ConfigurationAttribute this[string name] => element.Attribute(name) is XAttribute a ? new ConfigurationAttribute(a.Value) : null;
    }

    public class ConfigurationChildElementCollection
    {
        private readonly XElement element;
        internal ConfigurationChildElementCollection(XElement element) { this.element = element; }
        public ConfigurationElement this[string name] => element.Element(name) is XElement e ? new ConfigurationElement(e) : null;
    }

    public class ApplicationPoolProcessModel : ConfigurationElement
    {
        internal ApplicationPoolProcessModel(XElement element) : base(element) { }
        /// <summary>
        /// An identityType that is missing or not a member name gives ApplicationPoolIdentity here,
        /// without the applicationPoolDefaults that IIS itself applies to pools that leave it
        /// unset.
        /// </summary>
        public ProcessModelIdentityType IdentityType =>
            Enum.TryParse((string)element?.Attribute("identityType"), true, out ProcessModelIdentityType t) ? t : ProcessModelIdentityType.ApplicationPoolIdentity;
    }

    public class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(XElement element) : base(element) { }
        public string Name => (string)element.Attribute("name");
        public ApplicationPoolProcessModel ProcessModel => new ApplicationPoolProcessModel(element.Element("processModel"));
    }

    public class ServerManager
    {
        public IEnumerable<ApplicationPool> ApplicationPools
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("MWA_APPHOST_CONFIG");
                if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path)) return new ApplicationPool[0];
                // The file is loaded anew on each get, while the real ServerManager reads its
                // configuration once and keeps it.
                return XDocument.Load(path).Descendants("applicationPools").Elements("add").Select(e => new ApplicationPool(e)).ToList();
            }
        }
    }
}
