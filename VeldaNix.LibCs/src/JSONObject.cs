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
        private readonly JObject jObject;

        public JSONObject() : this(new JObject())
        {
        }

        private JSONObject(JObject jObject)
        {
            this.jObject = jObject;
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
                    JObject jObject = JToken.ReadFrom(reader) as JObject;
                    return (jObject == null || reader.Read()) ? null : new JSONObject(jObject);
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
            JToken value = jObject[name];
            return (value != null && value.Type == JTokenType.String) ? (string)value : null;
        }

        public void SetString(string name, string value)
        {
            jObject[name] = value;
        }

        /// <summary>
        /// True only when the member is the boolean true.
        /// </summary>
        public bool GetBool(string name)
        {
            JToken value = jObject[name];
            return value != null && value.Type == JTokenType.Boolean && (bool)value;
        }

        public void SetBool(string name, bool value)
        {
            jObject[name] = value;
        }

        public string ToString(bool indented)
        {
            return jObject.ToString(indented ? Formatting.Indented : Formatting.None);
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
