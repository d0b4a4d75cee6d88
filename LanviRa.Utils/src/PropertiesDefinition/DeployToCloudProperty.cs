/*
 * Keeps one shared instance of a property whose value is a DeployToCloud_Enum member. The static
 * constructor creates it, and the hiding PropertyDefinition member returns its definition.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Properties;
using static Jalnora.Genexus.Common.Properties.CSHARP;

namespace LanviRa.Utils.PropertiesDefinition
{
    public partial class DeployToCloudProperty : Property<DeployToCloud_Enum>
    {
        static DeployToCloudProperty()
        {
            m_Instance = new DeployToCloudProperty();
        }

        public static DeployToCloudProperty Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// Reads through Instance, so the static constructor has already run.
        /// </summary>
        public new static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }

        private static DeployToCloudProperty m_Instance;
    }
}
