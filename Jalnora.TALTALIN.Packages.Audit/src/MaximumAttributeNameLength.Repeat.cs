/*
 * Holds the single shared instance of an integer property, created once by the static constructor.
 * Instance returns that object, and PropertyDefinition exposes its Definition cast to
 * PropDefinition, so every caller works with the same definition.
 */
using System.Runtime.CompilerServices;
using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
    public partial class MaximumAttributeNameLength : Property<int>
    {
        static MaximumAttributeNameLength()
        {
            m_Instance = new MaximumAttributeNameLength();
        }

        public static MaximumAttributeNameLength Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Instance;
            }
        }

        public static PropDefinition PropertyDefinition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (PropDefinition)m_Instance.Definition;
            }
        }
    }
}
