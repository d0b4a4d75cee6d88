/*
 * Creates a FieldCornersDesignSystemOptionValue for each named option value; the parent passed in
 * must be a GenericCornersCfgProperty or a subclass, or the cast throws InvalidCastException.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
    using System;

    public class FieldCornersDesignSystemOption : CfgProperty.DesignSystemOption
    {
        public FieldCornersDesignSystemOption(GenericCornersCfgProperty parent) : base(parent) { }

        public override CfgProperty.DesignSystemOptionValue DesignSystemOptionValue
                                                                            (CfgProperty parent, String name, String value)
        {
            return new FieldCornersDesignSystemOptionValue((GenericCornersCfgProperty)parent, name, value);
        }
    }
}
