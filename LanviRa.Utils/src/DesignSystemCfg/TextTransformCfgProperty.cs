/*
 * Text-transform property accepting null, empty, or one of four CSS keywords, matched
 * case-sensitively, so "Uppercase" is rejected.
 */
using System;
using System.Linq;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Extensibility;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class TextTransformCfgProperty : CfgProperty
	{
		public static readonly string[] Values = new string[] { "none", "uppercase", "lowercase", "capitalize" };

		public override CfgPropertyTypes Type => CfgPropertyTypes.TextTransform;

		public override string CssPropertyName => "text-transform";

		public override bool IsValidValue(string value) => string.IsNullOrEmpty(value) || Values.Contains(value);
	}
}
