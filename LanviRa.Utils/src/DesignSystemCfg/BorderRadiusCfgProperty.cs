/*
 * Defines one CSS border-radius value per corner, all in the radius token set, with text values
 * normalized so that a bare leading decimal point gains a zero.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
    using System;

    public abstract class BorderRadiusCfgProperty : CfgProperty
    {
        public override String TokenSet
        {
            get { return "radius"; }
        }

        public override String OldValue
        {
            get { return base.OldValue; }
            // OldValue and Value both normalize, so comparisons such as the radius checks in
            // AbstractCornersCfgProperty see ".25em" as "0.25em".
            set { base.OldValue = AddLeadingZero(value); }
        }

        public override String Value
        {
            get { return base.Value; }
            set { base.Value = AddLeadingZero(value); }
        }

        private String AddLeadingZero(String value)
        {
            // Null, empty, or any value not starting with '.' is returned unchanged; ".5em"
            // becomes "0.5em".
            if (String.IsNullOrEmpty(value) || value[0] != '.')
            {
                return value;
            }

            return "0" + value;
        }
    }

    /// <summary>
    /// The corner names run clockwise from top-left: Top is top-left, Right is top-right, Bottom is
    /// bottom-right, Left is bottom-left.
    /// </summary>
    public class BorderTopCornerCfgProperty : BorderRadiusCfgProperty
    {
        public override CfgPropertyTypes Type
        {
            get { return CfgPropertyTypes.BorderTopCorner; }
        }

        public override String CssPropertyName
        {
            get { return "border-top-left-radius"; }
        }
    }

    public class BorderRightCornerCfgProperty : BorderRadiusCfgProperty
    {
        public override CfgPropertyTypes Type
        {
            get { return CfgPropertyTypes.BorderRightCorner; }
        }

        public override String CssPropertyName
        {
            get { return "border-top-right-radius"; }
        }
    }

    public class BorderBottomCornerCfgProperty : BorderRadiusCfgProperty
    {
        public override CfgPropertyTypes Type
        {
            get { return CfgPropertyTypes.BorderBottomCorner; }
        }

        public override String CssPropertyName
        {
            get { return "border-bottom-right-radius"; }
        }
    }

    public class BorderLeftCornerCfgProperty : BorderRadiusCfgProperty
    {
        public override CfgPropertyTypes Type
        {
            get { return CfgPropertyTypes.BorderLeftCorner; }
        }

        public override String CssPropertyName
        {
            get { return "border-bottom-left-radius"; }
        }
    }
}
