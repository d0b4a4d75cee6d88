/*
 * Concrete corner setting of type GenericCorners whose design-system option produces
 * GenericCornersDesignSystemOptionValue objects.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
    public class GenericCornersCfgProperty : AbstractCornersCfgProperty
    {
        public override CfgPropertyTypes Type
        {
            get { return CfgPropertyTypes.GenericCorners; }
        }

        protected override CfgProperty.DesignSystemOption GetDesignSystemOption()
        {
            return new GenericCornersDesignSystemOption(this);
        }
    }
}
