// Stand-in for a network camera: small helpers to read requests and write answers.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.WebUtilities;

namespace DeviceStandIn;

public static class Http
{
    public static async Task<string> BodyAsync(HttpContext ctx)
    {
        using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
        return await reader.ReadToEndAsync();
    }

    /// <summary>Query string and a form-style body together (the body wins on a repeated key).</summary>
    public static async Task<Dictionary<string, string>> FormAsync(HttpContext ctx)
    {
        var result = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var (k, v) in ctx.Request.Query) result[k] = v.ToString();
        if (ctx.Request.Method == "POST")
        {
            var body = await BodyAsync(ctx);
            foreach (var (k, v) in QueryHelpers.ParseQuery(body.Contains('=') ? body : "")) result[k] = v.ToString();
        }
        return result;
    }

    public static async Task<JsonNode?> JsonAsync(HttpContext ctx)
    {
        var body = await BodyAsync(ctx);
        try { return JsonNode.Parse(body); }
        catch (JsonException) { return null; }
    }

    public static Task Text(HttpContext ctx, string body, int status = 200, string type = "text/plain")
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type;
        return ctx.Response.WriteAsync(body);
    }

    public static Task Json(HttpContext ctx, JsonNode body, int status = 200)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json";
        return ctx.Response.WriteAsync(body.ToJsonString(Options));
    }

    private static readonly JsonSerializerOptions Options = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static Task NotFound(HttpContext ctx) => Text(ctx, $"{ctx.Request.Path} is not on this device\n", 404);

    /// <summary>Reply shape of the JSON .cgi APIs: apiVersion, context, method and data or error.</summary>
    public static JsonObject Reply(JsonNode? request, string method, JsonNode? data = null, int? errorCode = null, string? message = null)
    {
        var reply = new JsonObject
        {
            ["apiVersion"] = request?["apiVersion"]?.GetValue<string>() ?? "1.0",
            ["method"] = method,
        };
        if (request?["context"] is { } context) reply["context"] = context.GetValue<string>();
        if (errorCode is { } code) reply["error"] = new JsonObject { ["code"] = code, ["message"] = message };
        else reply["data"] = data ?? new JsonObject();
        return reply;
    }

    public static string? Str(this JsonNode? node, string name) =>
        node is JsonObject o && o[name] is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;
}
