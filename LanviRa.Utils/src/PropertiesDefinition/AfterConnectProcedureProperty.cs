/*
 * Keeps one shared instance of a knowledge-base object reference property stored under the key
 * EVENT_AFTER_CONNECT, and exposes its definition so callers work with that procedure reference
 * through a single object.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class AfterConnectProcedureProperty : KBObjectReferenceProperty
    {
        /// <summary>
        /// Private, so the static field below holds the only instance.
        /// </summary>
        private AfterConnectProcedureProperty()
            : base("EVENT_AFTER_CONNECT", JAVA.AfterConnect_DisplayName)
        {
        }

        public static AfterConnectProcedureProperty Instance
        {
            get { return m_Instance; }
            private set { m_Instance = value; }
        }

        public new static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }

        private static AfterConnectProcedureProperty m_Instance = new AfterConnectProcedureProperty();
    }
}
