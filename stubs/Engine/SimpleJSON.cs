// Stand-in for the SimpleJSON parser, over System.Text.Json: nodes read by key or index; a missing key
// reads as "" and 0.
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string json) => new JSONNode(JsonDocument.Parse(json).RootElement);
    }

    public class JSONNode
    {
        readonly JsonElement element;

        internal JSONNode(JsonElement element) => this.element = element;

        /// <summary>
        /// The indexers are read-only here, while SimpleJSON's indexers can also set values.
        /// </summary>
        public JSONNode this[string key] =>
            new JSONNode(element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out JsonElement child) ? child : default);

        public JSONNode this[int index] =>
            new JSONNode(element.ValueKind == JsonValueKind.Array && index < element.GetArrayLength() ? element[index] : default);

        public int Count => element.ValueKind switch
        {
            JsonValueKind.Array => element.GetArrayLength(),
            JsonValueKind.Object => element.EnumerateObject().Count(),
            _ => 0
        };

        public string Value => element.ValueKind switch
        {
            JsonValueKind.String => element.GetString(),
            JsonValueKind.Undefined or JsonValueKind.Null => "",
            _ => element.GetRawText()
        };

        public float AsFloat => float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0;
        public int AsInt => (int)AsFloat;

        public static implicit operator string(JSONNode node) => node.Value;

        // JSON that parses back.
        public override string ToString() => element.ValueKind == JsonValueKind.Undefined ? "\"\"" : element.GetRawText();
    }
}
