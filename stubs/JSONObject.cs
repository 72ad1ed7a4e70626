// Stand-in for the JSONObject parser: the members the game calls, handed on to System.Text.Json.
using System.Text.Json.Nodes;

public class JSONObject
{
    JsonNode node;

    public JSONObject() { }

    public JSONObject(string text)
    {
        node = JsonNode.Parse(text);
    }

    JSONObject(JsonNode node)
    {
        this.node = node;
    }

    /// <summary>
    /// The field's value, or null when this is not an object or has no such field.
    /// </summary>
    public JSONObject GetField(string name)
    {
        return node is JsonObject o && o[name] != null ? new JSONObject(o[name]) : null;
    }

    /// <summary>
    /// The value when it is a string, else null.
    /// </summary>
    public string str
    {
        get { return node is JsonValue v && v.TryGetValue(out string s) ? s : null; }
    }

    public int Count
    {
        get { return node is JsonArray a ? a.Count : 0; }
    }

    public JSONObject this[int index]
    {
        get { return new JSONObject(((JsonArray)node)[index]); }
    }

    /// <summary>
    /// Appends a string, making this an array.
    /// </summary>
    public void Add(string value)
    {
        if (!(node is JsonArray))
            node = new JsonArray();
        ((JsonArray)node).Add(value);
    }

    public override string ToString()
    {
        return node == null ? "null" : node.ToJsonString();
    }
}
