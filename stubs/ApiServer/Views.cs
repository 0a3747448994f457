// Stand-in for the vendor's API server (a small working replacement written from the client's callers), not the real one.
// The request body reader and the answer shapes the client's src/tools/*.cs classes parse (names kept as written).
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ApiServer;

// The envelope every endpoint answers with (the client's DataBase<T>): code 1 = success, 0 = refused.
record Reply(int code, string msg, object? data);

// One call: the HTTP context, the body, and the user of the `token` header (null when none or invalid).
record Call(HttpContext Http, Body B, User? Who)
{
    public User Me => Who!;
    public string Base => $"{Http.Request.Scheme}://{Http.Request.Host}";
    public string Token => Http.Request.Headers["token"].ToString();
}

// A JSON body read loosely and case-insensitively; numbers and strings are accepted for either type.
// A multipart body yields its `file` field instead.
class Body
{
    JsonObject o = new();
    public (string Name, string Type, byte[] Data)? File;

    public static async Task<Body> ReadAsync(HttpRequest req)
    {
        var b = new Body();
        if (req.HasFormContentType)
        {
            var f = (await req.ReadFormAsync()).Files["file"];
            if (f != null)
            {
                using var ms = new MemoryStream();
                await f.CopyToAsync(ms);
                b.File = (f.FileName, f.ContentType, ms.ToArray());
            }
            return b;
        }
        try
        {
            var node = await JsonNode.ParseAsync(req.Body, new JsonNodeOptions { PropertyNameCaseInsensitive = true });
            if (node is JsonObject obj) b.o = obj;
        }
        catch (JsonException) { } // empty or malformed body: every field missing
        return b;
    }

    public string Str(string k) =>
        o[k] is JsonValue v ? (v.TryGetValue<string>(out var s) ? s : v.ToJsonString()) : "";

    public int Int(string k, int def = 0) =>
        o[k] is JsonValue v && (v.TryGetValue<int>(out var i) || (v.TryGetValue<string>(out var s) && int.TryParse(s, out i))) ? i : def;

    public List<string> List(string k) =>
        o[k] is JsonArray a
            ? a.Select(x => x is JsonValue v && v.TryGetValue<string>(out var s) ? s : "").Where(s => s.Length > 0).ToList()
            : new();
}

static class View
{
    public static object Login(User u, string token, string b) => new
    {
        token, username = u.Username, mobile = u.Mobile, storeUrl = b + "/store", webappUrl = b + "/webapp?token=" + token,
        serviceQQ = "800000000", serviceWx = "stub-service", serviceQQCode = b + "/static/blank.png",
        serviceCode = b + "/static/blank.png", serviceMobile = "400-000-0000", trueName = u.TrueName, cardNo = u.CardNo,
        hasSetPwd = u.Password.Length > 0 ? 1 : 0, authStatus = u.AuthStatus,
    };

    public static object Line(Line l, bool selected) => new
    {
        id = l.Id, username = l.Name, serverName = Store.ServerName, serverPort = Store.ServerPort,
        cityid = l.CityId.ToString(), cityname = l.CityName, provinceid = l.ProvinceId.ToString(), provincename = l.ProvinceName,
        lanIp = l.LanIp, clientPrivatekey = l.ClientKey, serverPublickey = l.ServerKey,
        beginTime = Store.Fmt(l.Begin), endTime = Store.Fmt(l.End), ip = l.Ip, lefttime = Store.LeftSeconds(l),
        lineSpeed = l.Speed, allowsIps = "0.0.0.0/0", isTestLine = l.IsTestLine, isLogin = 1, isSub = 0,
        select = selected, serverConfUrl = "", downloadDate = Store.Fmt(DateTime.Now),
    };

    public static object Node(Node n) => new
    {
        provinceid = n.ProvinceId, provincename = n.ProvinceName, cityid = n.CityId, cityname = n.CityName,
        nodecode = n.Code, nodename = n.Name, lineType = n.LineType, is_default = n.IsDefault, index = n.Index,
    };

    public static object ChangeIp(int result, string message, Line? l) => new
    {
        result, message, ip = l?.Ip ?? "", provincename = l?.ProvinceName ?? "", cityname = l?.CityName ?? "",
        provinceid = l?.ProvinceId.ToString() ?? "", cityid = l?.CityId.ToString() ?? "",
    };

    public static object WxCheck(string status, string message, object? user) => new { status, message, user };
}
