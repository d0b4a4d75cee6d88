/*
 * Creates option values for the generic corner setting: each call wraps the parent, name and value
 * in a GenericCornersDesignSystemOptionValue, casting the parent to GenericCornersCfgProperty.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
    using System;

    public class GenericCornersDesignSystemOption : CfgProperty.DesignSystemOption
    {
        public GenericCornersDesignSystemOption(GenericCornersCfgProperty parent) : base(parent) { }

        public override CfgProperty.DesignSystemOptionValue DesignSystemOptionValue
                                                                        (CfgProperty parent, String name, String value)
        {
            return new GenericCornersDesignSystemOptionValue((GenericCornersCfgProperty)parent, name, value);
        }
    }
}
