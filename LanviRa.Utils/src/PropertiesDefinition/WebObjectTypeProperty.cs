/*
 * Maps three web object kinds to the text values "Yes", "Master" and "No", each with a check
 * helper and a set helper. Every helper goes through the internal
 * ActualWebObjectTypeProperty.Instance, so a value written by one Set method is recognised by
 * exactly one Is method.
 */
using System.Runtime.CompilerServices;

using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Properties;


namespace LanviRa.Utils.PropertiesDefinition
{
    /// <summary>
    /// The public type is an enum, but every helper reads and writes the internal string property
    /// instead.
    /// </summary>
    public class WebObjectTypeProperty : Property<Jalnora.Genexus.Common.Properties.WBP.Type_Enum>
    {        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsWebComponent(IPropertyBag properties)
        {
            // The comparison is exact and case-sensitive, so a stored "yes" would not count as a
            // web component.
            return ActualWebObjectTypeProperty.Instance.GetValue(properties) == "Yes";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAsWebComponent(IPropertyBag properties)
        {
            ActualWebObjectTypeProperty.Instance.SetValue(properties, "Yes");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMasterPage(IPropertyBag properties)
        {
            return ActualWebObjectTypeProperty.Instance.GetValue(properties) == "Master";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAsMasterPage(IPropertyBag properties)
        {
            ActualWebObjectTypeProperty.Instance.SetValue(properties, "Master");
        }

        /// <summary>
        /// Stored text other than these three values makes all three checks return false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsWebPage(IPropertyBag properties)
        {
            return ActualWebObjectTypeProperty.Instance.GetValue(properties) == "No";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAsWebPage(IPropertyBag properties)
        {
            // Writing "No" replaces any earlier kind, since all three setters write to the same
            // property.
            ActualWebObjectTypeProperty.Instance.SetValue(properties, "No");
        }
    }

    
    /// <summary>
    /// Holds the web object kind as raw text for the helpers above.
    /// </summary>
    internal class ActualWebObjectTypeProperty : Property<string> {

        /// <summary>
        /// Created once when the class is first used; the helpers reach it only through Instance.
        /// </summary>
        private static ActualWebObjectTypeProperty instance = new ActualWebObjectTypeProperty();

        public static ActualWebObjectTypeProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)] get { return ActualWebObjectTypeProperty.instance; } [MethodImpl(MethodImplOptions.NoInlining)] private set { ActualWebObjectTypeProperty.instance = value; } }

    }
}
