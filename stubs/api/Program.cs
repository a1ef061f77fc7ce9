// Stand-in for the report web service that the app reads at App.api_url. It answers only the calls
// that the app makes, each computed from the sample report in data.json; any other path is a file
// under wwwroot, else 404. Start: dotnet run --project stubs/api -- --urls http://127.0.0.1:5080
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Nodes;

await StubApi.Build(args).RunAsync();

public static class StubApi
{
    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory }).Build();
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))!;
        var languages = data["languages"]!.AsArray().OrderBy(l => (decimal)l!["sort_order"]!).ToList();
        var codes = languages.Select(l => (string)l!["code"]!).ToHashSet();
        bool Known([NotNullWhen(true)] string? lang) => lang != null && codes.Contains(lang);
        var titles = data["titles"]!.AsArray();
        var contents = data["contents"]!.AsArray();

        // Reading order: each title followed by its own sections, siblings by sort_order.
        List<JsonNode> ReadingOrder(int parent) => titles.Where(t => (int)t!["parent_id"]! == parent)
            .OrderBy(t => (decimal)t!["sort_order"]!).SelectMany(t => ReadingOrder((int)t!["id"]!).Prepend(t!)).ToList();
        var order = ReadingOrder(0);

        // A value given per language, {"en": ..., "my": ...}, becomes the one in lang.
        JsonNode? Localize(JsonNode? node, string lang) => node switch
        {
            JsonObject o when o.Count > 0 && o.All(p => codes.Contains(p.Key)) => o[lang]?.DeepClone(),
            JsonObject o => new JsonObject(o.Select(p => KeyValuePair.Create(p.Key, Localize(p.Value, lang)))),
            JsonArray a => new JsonArray(a.Select(n => Localize(n, lang)).ToArray()),
            _ => node?.DeepClone()
        };
        IOrderedEnumerable<JsonNode?> BySortOrder(IEnumerable<JsonNode?> nodes) => nodes.OrderBy(n => (decimal)n!["sort_order"]!);

        app.MapGet("/api/settings", () => new JsonObject
        {
            ["settings"] = new JsonObject(data["settings"]!.AsObject().Select(p =>
                KeyValuePair.Create(p.Key, (JsonNode?)new JsonObject { ["name"] = p.Key, ["value"] = p.Value!.DeepClone() })))
        });
        app.MapGet("/api/languages", () => new JsonObject
        {
            ["languages"] = new JsonObject(languages.Select(l => KeyValuePair.Create((string)l!["code"]!, (JsonNode?)l.DeepClone())))
        });
        app.MapGet("/api/titles", (string? lang) => !Known(lang) ? Results.NotFound()
            : Results.Json(new JsonObject { ["titles"] = new JsonArray(order.Select(t => Localize(t, lang)).ToArray()) }));
        app.MapGet("/api/title/{id:int}", (int id, string? lang) =>
        {
            int i = order.FindIndex(t => (int)t["id"]! == id);
            if (i < 0 || !Known(lang)) return Results.NotFound();
            var title = Localize(order[i], lang)!;
            title["previous_title"] = i > 0 ? Localize(order[i - 1], lang) : null;
            title["next_title"] = i < order.Count - 1 ? Localize(order[i + 1], lang) : null;
            return Results.Json(new JsonObject { ["title"] = title });
        });
        app.MapGet("/api/title/{id:int}/contents", (int id, string? lang) =>
        {
            if (!order.Any(t => (int)t["id"]! == id) || !Known(lang)) return Results.NotFound();
            var answer = new JsonObject();
            foreach (var content in BySortOrder(contents.Where(c => (int)c!["title_id"]! == id)))
            {
                var localized = Localize(content, lang)!;
                localized["footnotes"] ??= new JsonArray();
                if (localized["data_tables"] is JsonArray tables)
                    localized["data_tables"] = new JsonArray(BySortOrder(tables).Select(n => n!.DeepClone()).ToArray());
                answer[localized["id"]!.ToString()] = localized;
            }
            return Results.Json(new JsonObject { ["contents"] = answer });
        });
        app.UseStaticFiles();
        return app;
    }
}
