using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VeldaNix.LibCs
{
    /// <summary>
    /// A JSON object (named members), read from and written as JSON text by Newtonsoft.Json.
    /// Text is kept as it is: strings that look like dates stay strings.
    /// </summary>
    public class JSONObject
    {
        private readonly JObject obj;

        public JSONObject() : this(new JObject())
        {
        }

        private JSONObject(JObject obj)
        {
            this.obj = obj;
        }

        /// <summary>
        /// The object written in the text, or null when the text is not one JSON object.
        /// </summary>
        public static JSONObject Parse(string text)
        {
            try
            {
                using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
                {
                    JObject obj = JToken.ReadFrom(reader) as JObject;
                    return (obj == null || reader.Read()) ? null : new JSONObject(obj);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// A string member, or null when it is absent or not a string.
        /// </summary>
        public string GetString(string name)
        {
            JToken value = obj[name];
            return (value != null && value.Type == JTokenType.String) ? (string)value : null;
        }

        public void SetString(string name, string value)
        {
            obj[name] = value;
        }

        /// <summary>
        /// True only when the member is the boolean true.
        /// </summary>
        public bool GetBool(string name)
        {
            JToken value = obj[name];
            return value != null && value.Type == JTokenType.Boolean && (bool)value;
        }

        public void SetBool(string name, bool value)
        {
            obj[name] = value;
        }

        public string ToString(bool indented)
        {
            return obj.ToString(indented ? Formatting.Indented : Formatting.None);
        }

        /// <summary>
        /// The JSON text, indented.
        /// </summary>
        public override string ToString()
        {
            return ToString(true);
        }
    }
}
