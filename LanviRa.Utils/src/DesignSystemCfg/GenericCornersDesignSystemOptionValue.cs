/*
 * Applies a chosen corner variant to its parent corner setting. Setting Value parses the text into
 * Variants, stores the variant's name, clears the Important flag on all four corners and then
 * writes one shared radius string to every corner. The radius strings are the same ones
 * AbstractCornersCfgProperty.InitializeCfgProperty maps back to variants, so the two must be
 * changed together.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
    using System;

    public class GenericCornersDesignSystemOptionValue : CfgProperty.DesignSystemOptionValue
    {
        /// <summary>
        /// Last parsed variant; the field subclass reads it after calling this setter.
        /// </summary>
        internal Variants VariantsValue { get; private set; }

        public GenericCornersDesignSystemOptionValue
                        (AbstractCornersCfgProperty parent, String optionName, String optionValueName)
                                                                            : base(parent, optionName, optionValueName) { }

        public override String Value
        {
            get { return base.Value; }
            set
            {
                // Null or unknown names give Square. Enum.TryParse also accepts numeric text, so a
                // number matching no member yields an unnamed variant that reaches the switch
                // default.
                if (Enum.TryParse(value, out Variants currentVariantValue))
                {
                    VariantsValue = currentVariantValue;
                }
                else
                {
                    VariantsValue = Variants.Square;
                }

                AbstractCornersCfgProperty cornerProperty = (AbstractCornersCfgProperty)this.Parent;

                // Stores the normalized name, so "foo" is kept as "Square" rather than as the text
                // passed in.
                base.Value = VariantsValue.ToString();

                // Cleared before the switch so that a previous choice leaves no stale flags;
                // subclasses set their own afterwards.
                cornerProperty.TopCorner.Important = cornerProperty.RightCorner.Important =
                    cornerProperty.BottomCorner.Important = cornerProperty.LeftCorner.Important = false;

                switch (VariantsValue)
                {
                    case Variants.Square:
                        // Square writes "0px", which InitializeCfgProperty does not list and so
                        // also reads back as Square.
                        cornerProperty.TopCorner.Value = cornerProperty.RightCorner.Value =
                            cornerProperty.BottomCorner.Value = cornerProperty.LeftCorner.Value =
                            "0px";
                        break;
                    case Variants.RoundedXSmall:
                        cornerProperty.TopCorner.Value = cornerProperty.RightCorner.Value =
                            cornerProperty.BottomCorner.Value = cornerProperty.LeftCorner.Value =
                            "2px";
                        break;
                    case Variants.RoundedSmall:
                        cornerProperty.TopCorner.Value = cornerProperty.RightCorner.Value =
                            cornerProperty.BottomCorner.Value = cornerProperty.LeftCorner.Value =
                            "0.25em";
                        break;
                    case Variants.RoundedMedium:
                        cornerProperty.TopCorner.Value = cornerProperty.RightCorner.Value =
                            cornerProperty.BottomCorner.Value = cornerProperty.LeftCorner.Value =
                            "0.5em";
                        break;
                    case Variants.RoundedLarge:
                        cornerProperty.TopCorner.Value = cornerProperty.RightCorner.Value =
                            cornerProperty.BottomCorner.Value = cornerProperty.LeftCorner.Value =
                            "1em";
                        break;
                    case Variants.RoundedXLarge:
                        cornerProperty.TopCorner.Value = cornerProperty.RightCorner.Value =
                            cornerProperty.BottomCorner.Value = cornerProperty.LeftCorner.Value =
                            "3em";
                        break;
                    case Variants.Eliptical:
                        cornerProperty.TopCorner.Value = cornerProperty.RightCorner.Value =
                            cornerProperty.BottomCorner.Value = cornerProperty.LeftCorner.Value =
                            "50%";
                        break;
                    default:
                        // An unnamed variant leaves all four corner values as they were, though
                        // their Important flags have already been cleared.
                        return;
                }
            }
        }
    }
}
