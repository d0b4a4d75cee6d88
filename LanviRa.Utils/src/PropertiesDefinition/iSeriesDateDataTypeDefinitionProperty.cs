/*
 * Provides a single read-only instance of a property whose value is a DateDataTypeDefinition_Enum
 * member, created during type initialization. The static PropertyDefinition member returns that
 * instance's definition.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Properties;
using static Jalnora.Genexus.Common.Properties.DS_AS400NATIVE;

namespace LanviRa.Utils.PropertiesDefinition
{
    public partial class iSeriesDateDataTypeDefinitionProperty : Property<DateDataTypeDefinition_Enum>
    {
        public static iSeriesDateDataTypeDefinitionProperty Instance
        {
            get { return instance; }
        }

        public new static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }

        private static readonly iSeriesDateDataTypeDefinitionProperty instance =
            new iSeriesDateDataTypeDefinitionProperty();
    }
}
