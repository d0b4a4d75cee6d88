/*
 * Corner setting for fields, reporting type FieldCorners and supplying an option whose values add
 * field-specific importance flags to the corners.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
    public class FieldCornersCfgProperty : GenericCornersCfgProperty
    {
        public override CfgPropertyTypes Type
        {
            get { return CfgPropertyTypes.FieldCorners; }
        }

        protected override CfgProperty.DesignSystemOption GetDesignSystemOption()
        {
            return new FieldCornersDesignSystemOption(this);
        }
    }
}
