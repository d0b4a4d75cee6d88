/*
 * Converts an ActivityLogItemsCollection into JSON text with Jayrock and returns it as a String,
 * KMString or StringStorage. CanConvertFrom and CanConvertTo both accept those three types, but
 * only ConvertTo is overridden, so conversion back from text falls to the TypeConverter base.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Jalnora.Common.Properties;

using Jayrock.Json;

namespace LanviRa.Utils
{
    public class ActivityLogItemsCollectionConverter : TypeConverter
    {
        public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type type)
        {
            return type == typeof(String) || type == typeof(KMString) || type == typeof(StringStorage);
        }

        public override Boolean CanConvertTo(ITypeDescriptorContext context, Type type)
        {
            return CanConvertFrom(context, type);
        }

        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            // A null collection becomes "(none)" only when the target is String, which matches
            // ActivityLogItemsCollection.ToString for an empty list. Every other target gets null.
            if ((value == null))
            {
                if (destinationType == typeof(String))
                    return "(none)";
                return null;
            }

            // A value of the wrong type, or an unsupported target type, returns null instead of
            // throwing.
            if (!(value is ActivityLogItemsCollection))
                return null;

            if (!CanConvertTo(context, destinationType))
                return null;

            // The output has the shape {"ActivityLogItems":[{"Name":...,"Value":...}, ...]}, and
            // an empty collection yields an empty array.
            System.Text.StringBuilder csv = new System.Text.StringBuilder();
            using (StringWriter stringWriter = new StringWriter(csv))
            using (JsonTextWriter textWriter = new JsonTextWriter(stringWriter))
            {
                textWriter.WriteStartObject();
                textWriter.WriteMember("ActivityLogItems");
                textWriter.WriteStartArray();
                foreach (ActivityLogItem item in (ActivityLogItemsCollection)value)
                {
                    textWriter.WriteStartObject();
                    textWriter.WriteMember("Name");
                    textWriter.WriteString(item.Name);
                    textWriter.WriteMember("Value");
                    textWriter.WriteString(item.Value);
                    textWriter.WriteEndObject();
                }
                textWriter.WriteEndArray();
                textWriter.WriteEndObject();
            }

            // Both writers have been disposed by this point, so csv holds the finished JSON before
            // it is wrapped in the requested type. String is the fallback.
            if (destinationType == typeof(KMString))
                return new KMString(csv.ToString());
            else if (destinationType == typeof(StringStorage))
                return new StringStorage(csv.ToString());
            return csv.ToString();
        }

        public ActivityLogItemsCollectionConverter() : base()
        {
        }
    }
}
