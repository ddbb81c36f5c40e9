// Portal web service replacement: a local stand-in for the app's portal API, serving a JSON data file.
// Run: dotnet run --project stubs/PortalServer -- --urls http://127.0.0.1:5123 --data stubs/PortalServer/sample-data.json
// Optional: --now 2026-12-13T12:00:00 fixes "now" for GetNextSessions (default: the machine clock).
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

var dataPath = ResolveDataPath(app.Configuration["data"], app.Environment.ContentRootPath);
var fixedNow = app.Configuration["now"] is { Length: > 0 } n ? ParseDate(n) : (DateTime?)null;
var ratings = new List<JsonObject>();
var caseless = new JsonNodeOptions { PropertyNameCaseInsensitive = true };
var output = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
Console.WriteLine($"Portal data file: {dataPath}");

// Paged lists: rows of the portal changed after LastUpdatedDate, sorted and paged as asked.
app.MapPost("api/Show/GetShowsByPortalId", (HttpRequest r) => ListTable(r, "shows", "showList", "ShowId"));
app.MapPost("api/Session/GetSessionsByPortalId", (HttpRequest r) => ListTable(r, "sessions", "sessionList", "Id"));
app.MapPost("api/Organization/GetOrganizationsByPortalId", (HttpRequest r) => ListTable(r, "organizations", "organizationList", "Id"));
app.MapPost("api/Theater/GetTheatersByPortalId", (HttpRequest r) => ListTable(r, "theaters", "theaterList", "Id"));

app.MapPost("api/CheckChanges/CheckAllTables", async (HttpRequest r) =>
{
    var body = await ReadBody(r);
    if (body == null) return Results.BadRequest();
    var portal = Str(body["PortalId"]);
    var since = ParseDate(Str(body["LastUpdate"]));
    var data = LoadData();
    var changed = new[] { "shows", "sessions", "organizations", "theaters" }
        .SelectMany(t => Rows(data, t, portal))
        .Any(row => ParseDate(Str(row["LastUpdated"])) > since);
    return Json(new JsonObject { ["dataChanges"] = changed });
});

// Coming sessions of the portal in date order, with show and organization fields joined in.
app.MapPost("api/Session/GetNextSessions", async (HttpRequest r) =>
{
    var body = await ReadBody(r);
    if (body == null) return Results.BadRequest();
    var portal = Str(body["PortalId"]);
    var data = LoadData();
    var shows = Rows(data, "shows", portal).ToList();
    var orgs = Rows(data, "organizations", portal).ToList();
    var now = fixedNow ?? DateTime.Now;
    var next = Rows(data, "sessions", portal)
        .Where(s => ParseDate(Str(s["Date"])) > now)
        .OrderBy(s => ParseDate(Str(s["Date"])))
        .Select(s =>
        {
            var show = shows.FirstOrDefault(x => Str(x["ShowId"]) == Str(s["ShowId"]));
            var org = orgs.FirstOrDefault(x => Str(x["Id"]) == Str(s["OrganizationId"]));
            return (JsonNode)new JsonObject
            {
                ["SessionId"] = s["Id"]?.DeepClone(),
                ["ShowId"] = s["ShowId"]?.DeepClone(),
                ["ShowName"] = show?["Name"]?.DeepClone(),
                ["ShowImageUrl"] = show?["ShowImageUrl"]?.DeepClone(),
                ["ShowCompany"] = show?["Company"]?.DeepClone(),
                ["OrganizationId"] = s["OrganizationId"]?.DeepClone(),
                ["OrganizationName"] = org?["Name"]?.DeepClone(),
                ["Date"] = s["Date"]?.DeepClone(),
                ["Description"] = s["Description"]?.DeepClone(),
            };
        });
    return Json(new JsonObject { ["sessionList"] = new JsonArray(Page(next, body).ToArray()) });
});

app.MapPost("api/Rate/AddRate", async (HttpRequest r) =>
{
    var body = await ReadBody(r);
    if (body == null) return Results.BadRequest();
    var rate = new JsonObject
    {
        ["PortalId"] = Str(body["PortalId"]),
        ["Score"] = body["Score"] is JsonValue v && v.TryGetValue<int>(out var score) ? score : int.TryParse(Str(body["Score"]), out score) ? score : 0,
        ["SessionId"] = Str(body["SessionId"]),
        ["DeviceId"] = Str(body["DeviceId"]),
        ["DeviceOS"] = Str(body["DeviceOS"]),
        ["Latitude"] = Str(body["Latitude"]),
        ["Longitude"] = Str(body["Longitude"]),
        ["ReceivedAt"] = DateTime.Now.ToString("s", CultureInfo.InvariantCulture),
    };
    lock (ratings) ratings.Add(rate);
    var where = rate["Latitude"] != null || rate["Longitude"] != null ? $" at {rate["Latitude"]},{rate["Longitude"]}" : "";
    Console.WriteLine($"Rate: session {rate["SessionId"]} score {rate["Score"]} device {rate["DeviceId"]} os {rate["DeviceOS"]}{where}");
    return Json(new JsonObject { ["result"] = true });
});

// Lets a test check what the portal received.
app.MapGet("api/Rate", () =>
{
    lock (ratings) return Json(new JsonArray(ratings.Select(x => (JsonNode)x.DeepClone()).ToArray()));
});

app.MapFallback(() => Results.NotFound());
app.Run();

async Task<IResult> ListTable(HttpRequest r, string table, string listName, string idField)
{
    var body = await ReadBody(r);
    if (body == null) return Results.BadRequest();
    var portal = Str(body["PortalId"]);
    var since = ParseDate(Str(body["LastUpdatedDate"]));
    var field = Str(body["SortExpression"]) is { Length: > 0 } f ? f : "Id";
    if (field.Equals("Id", StringComparison.OrdinalIgnoreCase)) field = idField;
    var desc = string.Equals(Str(body["SortDirection"]), "DESC", StringComparison.OrdinalIgnoreCase);
    var rows = Rows(LoadData(), table, portal)
        .Where(row => ParseDate(Str(row["LastUpdated"])) > since)
        .Select(row => row.DeepClone());
    var sorted = desc ? rows.OrderByDescending(x => x[field], NodeComparer.Instance)
                      : rows.OrderBy(x => x[field], NodeComparer.Instance);
    return Json(new JsonObject { [listName] = new JsonArray(Page(sorted, body).ToArray()) });
}

// One page; PageSize may be int.MaxValue, so the skip count is computed in long and clamped.
IEnumerable<JsonNode> Page(IEnumerable<JsonNode> rows, JsonObject body)
{
    var size = body["PageSize"] is JsonValue s && s.TryGetValue<int>(out var ps) && ps > 0 ? ps : int.MaxValue;
    var page = body["CurrentPageNumber"] is JsonValue p && p.TryGetValue<int>(out var pn) && pn > 0 ? pn : 1;
    var skip = (long)(page - 1) * size;
    return skip >= int.MaxValue ? [] : rows.Skip((int)skip).Take(size);
}

JsonObject LoadData() =>
    JsonNode.Parse(File.ReadAllText(dataPath), caseless) as JsonObject ?? new JsonObject();

IEnumerable<JsonObject> Rows(JsonObject data, string table, string? portal) =>
    (data[table] as JsonArray ?? []).OfType<JsonObject>().Where(row => Str(row["PortalId"]) == portal);

async Task<JsonObject?> ReadBody(HttpRequest r)
{
    try { return JsonNode.Parse(await new StreamReader(r.Body).ReadToEndAsync(), caseless) as JsonObject; }
    catch (JsonException) { return null; }
}

IResult Json(JsonNode node) => Results.Text(node.ToJsonString(output), "application/json; charset=utf-8");

static string? Str(JsonNode? node) => node is JsonValue v ? (v.TryGetValue<string>(out var s) ? s : v.ToJsonString()) : null;

// Dates are compared as local clock time: an offset or "Z" the client may add is ignored.
static DateTime ParseDate(string? text) =>
    DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var d) ? d.DateTime : DateTime.MinValue;

// dotnet run starts the program in the project folder, so a relative --data path is tried from the
// shell's folder (PWD) first, then the current folder; without --data, sample-data.json is looked for
// in the content root and next to the binary.
static string ResolveDataPath(string? arg, string contentRoot)
{
    var candidates = string.IsNullOrEmpty(arg)
        ? new[] { Path.Combine(contentRoot, "sample-data.json"), Path.Combine(AppContext.BaseDirectory, "sample-data.json") }
        : new[] { Path.Combine(Environment.GetEnvironmentVariable("PWD") ?? "", arg), Path.GetFullPath(arg) };
    var found = candidates.FirstOrDefault(File.Exists);
    if (found != null) return Path.GetFullPath(found);
    Console.Error.WriteLine($"Portal data file not found: {string.Join(" or ", candidates)}");
    Environment.Exit(1);
    return "";
}

// Orders numbers numerically and everything else as text; missing values first.
class NodeComparer : IComparer<JsonNode?>
{
    public static readonly NodeComparer Instance = new();
    public int Compare(JsonNode? a, JsonNode? b)
    {
        if (a is JsonValue x && b is JsonValue y && x.TryGetValue<double>(out var dx) && y.TryGetValue<double>(out var dy))
            return dx.CompareTo(dy);
        return string.Compare(Text(a), Text(b), StringComparison.OrdinalIgnoreCase);
    }
    static string? Text(JsonNode? n) => n is JsonValue v && v.TryGetValue<string>(out var s) ? s : n?.ToJsonString();
}
