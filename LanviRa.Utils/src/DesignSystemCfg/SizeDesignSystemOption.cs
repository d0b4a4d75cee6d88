/*
 * Factory for size options: each named value it creates is a SizeDesignSystemOptionValue, so the
 * parent must be a SizeCfgProperty.
 */
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class SizeDesignSystemOption : CfgProperty.DesignSystemOption
	{
		public SizeDesignSystemOption(SizeCfgProperty parent) : base(parent)
		{ }

		public override CfgProperty.DesignSystemOptionValue DesignSystemOptionValue(CfgProperty parent, string name, string value)
		{
			return new SizeDesignSystemOptionValue((SizeCfgProperty)parent, name, value);
		}
	}
}
