// Stand-in for the MiniJSON helper, handed on to Newtonsoft.Json.
using Newtonsoft.Json;

public static class MiniJSON
{
    /// <summary>The object as JSON text.</summary>
    public static string jsonEncode(object json)
    {
        return JsonConvert.SerializeObject(json);
    }
}
