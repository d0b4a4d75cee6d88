using Jalnora.Common.Properties;
using IPropertyBag = Jalnora.Common.Properties.IPropertyBag;

namespace Jalnora.TALTALIN.Packages.Audit
{
    /// <summary>
    /// Represents the CheckBox that indicates whether the audit is generated for other database systems
    /// </summary>
    public class GenerateAuditForOtherProperty : LanviRa.Utils.Property<bool>
    {
        /// <summary>
        /// This class declares no resolvers. Default, validity and visibility therefore come from
        /// whatever the base property applies.
        /// </summary>
        private static readonly GenerateAuditForOtherProperty m_GenerateAuditForOther;

        static GenerateAuditForOtherProperty()
        {
            // The single instance is built in the static constructor, so Instance is never null
            // when read.
            m_GenerateAuditForOther = new GenerateAuditForOtherProperty();
        }

        /// <summary>
        /// Gets the singleton instance 
        /// </summary>
        public static GenerateAuditForOtherProperty Instance
        {
            get
            {
                return m_GenerateAuditForOther;
            }
        }

        /// <summary>
        /// Gets the property definition.	
        /// </summary>
        public static new PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }
    }
}
