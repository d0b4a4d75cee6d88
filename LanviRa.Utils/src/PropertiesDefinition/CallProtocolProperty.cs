/*
 * Wraps a string-valued property as a singleton that stores the call protocol as text. Callers can
 * set it only from the enumeration, so stored values stay within the five names mapped below. Both
 * setting paths read the current value first and write only when it differs.
 */
using System;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Properties;
using static Jalnora.Genexus.Common.Properties.PRC;

namespace LanviRa.Utils.PropertiesDefinition
{
    public partial class CallProtocolProperty : Property<string>
    {
        private static CallProtocolProperty instance = new CallProtocolProperty();

        public static CallProtocolProperty Instance
        {
            get
            {
                return instance;
            }
        }

        public new static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }

        /// <summary>
        /// Always throws, so free-form strings cannot be written through this property, and the
        /// enum overload is the only way to write it.
        /// </summary>
        public override void SetValue(IPropertyBag kbobject, string value)
        {
            throw new NotImplementedException("Please use the specific set.");
        }

        public void SetValue(IPropertyBag kbobject, CallProtocol_Enum value)
        {
            string propertyValue;
            // Maps each enum member to its stored text, for example EJB becomes "EJB". Any other
            // value throws before anything is written.
            switch (value)
            {
                case CallProtocol_Enum.HTTP:
                    propertyValue = "HTTP";
                    break;
                case CallProtocol_Enum.EJB:
                    propertyValue = "EJB";
                    break;
                case CallProtocol_Enum.INTERNAL:
                    propertyValue = "INTERNAL";
                    break;
                case CallProtocol_Enum.SOAP:
                    propertyValue = "SOAP";
                    break;
                case CallProtocol_Enum.CLINE:
                    propertyValue = "CLINE";
                    break;

                default:
                    throw new ArgumentOutOfRangeException(string.Format("Property {0}, value '{1}'.", instance.Name, value));
            }

            // Skips the base write when the stored text already matches, so an unchanged value
            // causes no update.
            if (GetValue(kbobject) != propertyValue)
                base.SetValue(kbobject, propertyValue);
        }

        public static void SetCommandLine(IPropertyBag kbobject)
        {
            if (instance.GetValue(kbobject) != "CLINE")
                instance.SetValue(kbobject, Jalnora.Genexus.Common.Properties.PRC.CallProtocol_Enum.CLINE);
        }
    }
}
