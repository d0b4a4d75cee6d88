/*
 * Extends the generic corner value: after a choice is applied, any variant other than Square also
 * marks the right and bottom corner properties, that is the top-right and bottom-right radii, as
 * important.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
    using System;

    public class FieldCornersDesignSystemOptionValue : GenericCornersDesignSystemOptionValue
    {
        public FieldCornersDesignSystemOptionValue
                        (GenericCornersCfgProperty parent, String optionName, String optionValueName)
                                                                            : base(parent, optionName, optionValueName) { }

        public override String Value
        {
            get { return base.Value; }
            set
            {
                // Must run first, since the base setter clears the Important flag on every corner.
                base.Value = value;

                if (this.VariantsValue != Variants.Square)
                {
                    GenericCornersCfgProperty styleProperty = (GenericCornersCfgProperty)this.Parent;

                    styleProperty.RightCorner.Important = true;
                    styleProperty.BottomCorner.Important = true;
                }
            }
        }
    }
}
