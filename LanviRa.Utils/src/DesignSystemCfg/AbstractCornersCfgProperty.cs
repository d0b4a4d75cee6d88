/*
 * Presents the border-radius setting as one combo whose choices are the names of the Variants
 * enum, backed by four corner sub-properties that hold the actual CSS radius values. The static
 * constructor builds the shared choice lists once. Components exposes the corners as an array.
 * InitializeCfgProperty reads the top corner after base initialization and picks the matching
 * choice. Clone copies the corners so a clone never shares them with its source.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
    using System;

    public abstract class AbstractCornersCfgProperty : ComboCfgProperty
    {
        /// <summary>
        /// Shared by every subclass and filled once by the static constructor, in the order
        /// Enum.GetNames returns the Variants members.
        /// </summary>
        static private String[] m_values;
        /// <summary>
        /// Same length and order as m_values: entry i is the display text for value i.
        /// </summary>
        static private String[] m_descriptions;

        protected CfgProperty.DesignSystemOption m_option;

        public BorderTopCornerCfgProperty TopCorner = new BorderTopCornerCfgProperty();
        public BorderRightCornerCfgProperty RightCorner = new BorderRightCornerCfgProperty();
        public BorderBottomCornerCfgProperty BottomCorner = new BorderBottomCornerCfgProperty();
        public BorderLeftCornerCfgProperty LeftCorner = new BorderLeftCornerCfgProperty();

        private CfgProperty[] m_components;

        static AbstractCornersCfgProperty()
        {
            Int32 i;

            // First we check available values according to settings enum.
            // On the first construction 'm_values' field will be initialized.
            m_values = Enum.GetNames(typeof(Variants));

            // Then add descriptions for these available values
            m_descriptions = new String[m_values.Length];

            for (i = 0; m_values.Length > i; i++)
            {
                // Each enum member name is turned into display text by splitting it at its
                // camel-case boundaries.
                m_descriptions[i] = Strings.SplitCamelCase(m_values[i]);
            }
        }

        protected override String[] ItemValues
        {
            get { return AbstractCornersCfgProperty.m_values; }
        }

        protected override String[] ItemDescriptions
        {
            get { return AbstractCornersCfgProperty.m_descriptions; }
        }

        public override Boolean EmptyItem
        {
            get { return false; }
        }

        public override String CssPropertyName
        {
            get { return null; }
        }

        protected override CfgProperty[] Components
        {
            get
            {
                // Built lazily from the corner fields as they are at first access; reassigning a
                // corner field afterwards does not update this array, which is why Clone clears
                // it.
                if (m_components == null)
                {
                    m_components = new CfgProperty[] { TopCorner, RightCorner, BottomCorner, LeftCorner };
                }

                return m_components;
            }
        }

        public override void InitializeCfgProperty(StyleObject styleObject, SizableItem item)
        {
            base.InitializeCfgProperty(styleObject, item);

            Variants value;
            // Only the top corner is read; the other three are not checked. Any text not listed
            // below, including "0px" and null, falls back to Square, while "1em" gives
            // RoundedLarge.
            String radius = TopCorner.Value;

            if (radius == "2px")
            {
                value = Variants.RoundedXSmall;
            }
            else if (radius == "0.25em")
            {
                value = Variants.RoundedSmall;
            }
            else if (radius == "0.5em")
            {
                value = Variants.RoundedMedium;
            }
            else if (radius == "1em")
            {
                value = Variants.RoundedLarge;
            }
            else if (radius == "3em")
            {
                value = Variants.RoundedXLarge;
            }
            else if (radius == "50%")
            {
                value = Variants.Eliptical;
            }
            else
            {
                value = Variants.Square;
            }

            base.Value = value.ToString();
        }

        public override CfgProperty Clone()
        {
            AbstractCornersCfgProperty clone = (AbstractCornersCfgProperty)base.Clone();

            clone.TopCorner = (BorderTopCornerCfgProperty)TopCorner.Clone();
            clone.RightCorner = (BorderRightCornerCfgProperty)RightCorner.Clone();
            clone.BottomCorner = (BorderBottomCornerCfgProperty)BottomCorner.Clone();
            clone.LeftCorner = (BorderLeftCornerCfgProperty)LeftCorner.Clone();
            // Forces the clone to rebuild Components from its own copied corners on first access.
            clone.m_components = null;

            return clone;
        }
    }
}
