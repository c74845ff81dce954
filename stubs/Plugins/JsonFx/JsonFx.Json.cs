// Stand-in for the JsonFx v1.4 JSON library (JsonFx.Json): its reader and writer surface, handed on to Newtonsoft.Json.
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
    /// <summary>Marks a public field or property that the JSON writer leaves out.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIgnoreAttribute : Attribute
    {
    }

    /// <summary>Reader options; the defaults are the only ones the game uses.</summary>
    public class JsonReaderSettings
    {
    }

    /// <summary>
    /// Newtonsoft settings that read and write as JsonFx does: public fields and public read/write properties,
    /// <see cref="JsonIgnoreAttribute"/> honoured, enums by name, date-like strings left as strings.
    /// </summary>
    internal static class JsonFxSettings
    {
        /// <summary>Leaves out members marked [JsonIgnore] and properties that cannot be written back.</summary>
        class Resolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                PropertyInfo info = member as PropertyInfo;
                if (member.IsDefined(typeof(JsonIgnoreAttribute), true) || (info != null && !info.CanWrite))
                {
                    property.Ignored = true;
                }
                return property;
            }
        }

        internal static readonly Newtonsoft.Json.JsonSerializerSettings s_Settings = new Newtonsoft.Json.JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            DateParseHandling = Newtonsoft.Json.DateParseHandling.None,
            Converters = { new StringEnumConverter() },
        };
    }

    /// <summary>Reads JSON text into objects.</summary>
    public class JsonReader
    {
        private readonly string m_Json;

        public JsonReader(string json, JsonReaderSettings settings)
        {
            m_Json = json;
        }

        public T Deserialize<T>()
        {
            return Deserialize<T>(m_Json);
        }

        public static T Deserialize<T>(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, JsonFxSettings.s_Settings);
        }

        /// <summary>Reads the value that starts at index start of json as type.</summary>
        public static object Deserialize(string json, int start, Type type)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject(json.Substring(start), type, JsonFxSettings.s_Settings);
        }
    }

    /// <summary>Writes objects as JSON text, to a file or a string.</summary>
    public class JsonWriter : IDisposable
    {
        private readonly TextWriter m_Writer;

        /// <summary>Writes to the file at outputFilePath, replacing it.</summary>
        public JsonWriter(string outputFilePath)
        {
            m_Writer = new StreamWriter(outputFilePath, false, new UTF8Encoding(false));
        }

        public void Write(object value)
        {
            m_Writer.Write(Serialize(value));
        }

        public static string Serialize(object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value, JsonFxSettings.s_Settings);
        }

        public void Dispose()
        {
            m_Writer.Dispose();
        }
    }
}
