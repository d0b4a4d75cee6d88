/*
 * Provides a read-only singleton for a property typed as LanguageReference and returns its
 * definition from that instance. The readonly field is set once, during type initialization.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public partial class KBLanguageProperty : Property<LanguageReference>
    {
        public static KBLanguageProperty Instance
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

        private static readonly KBLanguageProperty instance = new KBLanguageProperty();
    }
}
