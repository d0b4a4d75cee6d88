// Stand-in for the Jayrock.Json library (not served by any registry here): the JSON writer the
// project calls, handing the work on to Newtonsoft.Json.
using System;
using System.IO;

namespace Jayrock.Json
{
    public class JsonTextWriter : IDisposable
    {
        private readonly Newtonsoft.Json.JsonTextWriter writer;
        public JsonTextWriter(TextWriter textWriter) { writer = new Newtonsoft.Json.JsonTextWriter(textWriter); }
        public void WriteStartObject() => writer.WriteStartObject();
        public void WriteEndObject() => writer.WriteEndObject();
        public void WriteStartArray() => writer.WriteStartArray();
        public void WriteEndArray() => writer.WriteEndArray();
        public void WriteMember(string name) => writer.WritePropertyName(name);
        public void WriteString(string value) => writer.WriteValue(value);
        public void Dispose() { writer.Close(); }
    }
}
