using System.Text.Json.Nodes;

/// <summary>The pieces of a project's bundle, in the stand-in's object-tree format, that the tests of a project's games write (RunningProject.objects).</summary>
public static class BundleJson
{
    public static JsonObject V(float x, float y, float z) => new JsonObject { ["x"] = x, ["y"] = y, ["z"] = z };

    public static JsonObject Obj(string name, params JsonNode[] components) => new JsonObject { ["name"] = name, ["components"] = new JsonArray(components) };

    public static JsonObject Fields(string type, JsonObject fields) => new JsonObject { ["type"] = type, ["fields"] = fields };

    public static JsonObject At(float x, float y, float z) => Fields("Transform", new JsonObject { ["localPosition"] = V(x, y, z) });

    public static JsonObject With(JsonObject parent, params JsonNode[] children)
    {
        parent["children"] = new JsonArray(children);
        return parent;
    }

    /// <summary>An animation curve's key.</summary>
    public static JsonObject Key(float time, float value, float tangent) => new JsonObject { ["time"] = time, ["value"] = value, ["inTangent"] = tangent, ["outTangent"] = tangent };
}
