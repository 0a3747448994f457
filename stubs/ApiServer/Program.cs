// Stand-in for the vendor's API server (a small working replacement written from the client's callers), not the real one.
// Routes of the contract (POST, JSON {code,msg,data}), the stub-only routes the tests drive, and the few files it serves.
// Start: dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5080 [--updateExe path/to/lorlatra.exe]
using System.Diagnostics;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.RegularExpressions;
using ApiServer;

var builder = WebApplication.CreateBuilder(args);
var urls = builder.Configuration["urls"];
if (string.IsNullOrWhiteSpace(urls)) builder.WebHost.UseUrls(urls = "http://127.0.0.1:5080");
foreach (var u in urls.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
{
    if (!Uri.TryCreate(u, UriKind.Absolute, out var uri) || uri.Host != "127.0.0.1")
    {
        Console.Error.WriteLine($"ApiServer binds to 127.0.0.1 only; refusing {u}");
        return 1;
    }
}
// The build the update check hands out: its file version is versioncode and /download serves it.
var updateExe = builder.Configuration["updateExe"];
if (!string.IsNullOrEmpty(updateExe) && !File.Exists(updateExe = Path.GetFullPath(updateExe)))
{
    Console.Error.WriteLine($"updateExe not found: {updateExe}");
    return 1;
}
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.DictionaryKeyPolicy = null;
    o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping; // plain Chinese and "+" in the output
});
var app = builder.Build();
var store = new Store();

IResult Ok(object? data = null, string msg = "成功") => Results.Json(new Reply(1, msg, data));
IResult No(string msg) => Results.Json(new Reply(0, msg, null));

// Every API call runs under one lock on the store; `auth` routes refuse a missing or dead token.
async Task<IResult> Handle(HttpContext ctx, Func<Call, IResult> h, bool auth)
{
    var body = await Body.ReadAsync(ctx.Request);
    lock (store)
    {
        var user = store.UserByToken(ctx.Request.Headers["token"].ToString());
        if (auth && user is null) return No("请先登录");
        return h(new Call(ctx, body, user));
    }
}
void Open(string path, Func<Call, IResult> h) => app.MapPost(path, (Func<HttpContext, Task<IResult>>)(ctx => Handle(ctx, h, false)));
void Auth(string path, Func<Call, IResult> h) => app.MapPost(path, (Func<HttpContext, Task<IResult>>)(ctx => Handle(ctx, h, true)));
// The real-name rules of /api/app/index/auth, also applied by the /webapp form: null once the user is verified.
string? Verify(User u, string name, string card, string mobile)
{
    if (name.Length == 0) return "请输入真实姓名";
    if (card.Length != 18) return "身份证号格式错误";
    if (!Store.IsMobile(mobile)) return "手机号格式错误";
    (u.TrueName, u.CardNo, u.AuthStatus) = (name, card, 1);
    return null;
}
List<object> LinesOf(User u) => store.Lines.Where(l => l.UserId == u.Id).Select(l => View.Line(l, l.Id == u.SelectedLine)).ToList();

// ---- no token needed ----
Open("/api/app/desk/execonfig", c => Ok(new
{
    useSecret = "隐私政策：这是替身服务器，不收集任何个人信息。",
    useAgree = "用户协议：这是替身服务器，仅供测试使用。",
    userCancel = "注销说明：注销后账号及其线路将被删除且无法恢复。",
    helpUrl = c.Base + "/help",
    mobileAppQrcode = "data:image/png;base64," + Convert.ToBase64String(Store.BlankPng),
}));

Open("/api/app/desk/exeversion", c => Ok(new
{
    versioncode = updateExe == null ? "1.0.0.0" : FileVersionInfo.GetVersionInfo(updateExe).FileVersion,
    forceupdate = 0,
    fileUrl = c.Base + "/download/lorlatra.exe",
}));

Open("/api/app/desk/sendmsg", c =>
{
    var m = c.B.Str("mobile");
    if (!Store.IsMobile(m)) return No("手机号格式错误");
    store.SendCode(m);
    return Ok();
});

Open("/api/app/desk/register", c =>
{
    var (m, code, pwd) = (c.B.Str("mobile"), c.B.Str("code"), c.B.Str("password"));
    if (!Store.IsMobile(m)) return No("手机号格式错误");
    if (pwd.Length == 0) return No("请输入密码");
    if (store.UserByMobile(m) != null) return No("手机号已注册");
    if (!store.TakeCode(m, code)) return No("验证码错误");
    store.Register(m, pwd);
    return Ok();
});

Open("/api/app/desk/login", c =>
{
    var (name, pwd) = (c.B.Str("username"), c.B.Str("password"));
    var u = store.Users.FirstOrDefault(x => x.Username == name || x.Mobile == name);
    if (u == null || u.Password.Length == 0 || u.Password != pwd) return No("账号或密码错误");
    return Ok(View.Login(u, store.NewToken(u), c.Base));
});

Open("/api/app/desk/loginmobile", c =>
{
    var (m, code) = (c.B.Str("mobile"), c.B.Str("code"));
    if (!Store.IsMobile(m)) return No("手机号格式错误");
    if (!store.TakeCode(m, code)) return No("验证码错误");
    var u = store.UserByMobile(m) ?? store.Register(m, "");
    return Ok(View.Login(u, store.NewToken(u), c.Base));
});

Open("/api/app/desk/forgetpassword", c =>
{
    var (m, pwd, code) = (c.B.Str("mobile"), c.B.Str("password"), c.B.Str("code"));
    if (!Store.IsMobile(m)) return No("手机号格式错误");
    var u = store.UserByMobile(m);
    if (u == null) return No("手机号未注册");
    if (pwd.Length == 0) return No("请输入密码");
    if (!store.TakeCode(m, code)) return No("验证码错误");
    u.Password = pwd;
    return Ok();
});

Open("/api/app/desk/wxlogin", c =>
{
    var s = new WxSession { Sid = Store.Hex(16), Device = c.B.Str("devicecode"), Created = DateTime.Now };
    store.Wx[s.Sid] = s;
    Console.WriteLine($"WeChat QR code {s.Sid}: to scan it as mobile 13800000000, run: curl -X POST \"{c.Base}/stub/wxscan?sid={s.Sid}&mobile=13800000000\"");
    return Ok(new { sid = s.Sid, url = c.Base + "/static/blank.png?sid=" + s.Sid, expire = Store.WxExpire });
});

Open("/api/app/desk/wxlogincheck", c =>
{
    if (!store.Wx.TryGetValue(c.B.Str("sid"), out var s)) return No("二维码无效");
    var u = store.Users.FirstOrDefault(x => x.Id == s.UserId);
    if (u != null)
    {
        store.Wx.Remove(s.Sid); // a session logs in once
        return Ok(View.WxCheck("success", "登录成功", View.Login(u, store.NewToken(u), c.Base)));
    }
    if ((DateTime.Now - s.Created).TotalSeconds > Store.WxExpire) return Ok(View.WxCheck("expired", "二维码已过期", null));
    return Ok(View.WxCheck("waiting", "等待扫码", null));
});

// ---- token needed ----
Auth("/api/app/index/auth", c =>
{
    var err = Verify(c.Me, c.B.Str("realName").Trim(), c.B.Str("idCard").Trim(), c.B.Str("mobile"));
    return err == null ? Ok() : No(err);
});

Auth("/api/app/index/iplist", c => Ok(LinesOf(c.Me)));

Auth("/api/app/index/selectaccount", c =>
{
    var l = store.UserLine(c.Me, c.B.Int("lineid"));
    if (l == null) return No("线路不存在");
    c.Me.SelectedLine = l.Id;
    return Ok();
});

Auth("/api/app/index/createaccount", c =>
{
    var name = c.B.Str("username").Trim();
    if (name.Length == 0) return No("请输入线路名称");
    if (store.Lines.Any(l => l.Name == name)) return No("线路名称已存在");
    store.AddLine(c.Me, name);
    return Ok();
});

Auth("/api/app/index/testupgrade", c =>
{
    var l = store.UserLine(c.Me, c.B.Int("lineid"));
    if (l == null) return No("线路不存在");
    if (!Store.Paid(l)) return No("线路未付费或已过期");
    if (l.IsTestLine == 0) return No("该线路不支持升级");
    var type = c.B.Int("type");
    if (type != 1 && type != 2) return No("线路类型错误");
    l.Speed = type;
    return Ok(LinesOf(c.Me));
});

Auth("/api/app/index/provincenodelist", c => Ok(store.Nodes.Select(View.Node).ToList()));

Auth("/api/app/index/nodecategorylist", c => Ok(new[]
{
    new { sub_type = 1, title = "标准线路", content = "普通带宽，适合日常使用" },
    new { sub_type = 2, title = "高速线路", content = "高带宽，适合大流量使用" },
}));

Auth("/api/app/index/serverlist", c =>
{
    var t = c.B.Int("servertype");
    return Ok(store.Servers.Where(s => t == 0 || s.servertype == t).ToList());
});

Auth("/api/app/index/beforeconnect", c =>
{
    var l = store.UserLine(c.Me, c.B.Str("linename"));
    if (l == null) return No("线路不存在");
    return Ok(Store.Paid(l)
        ? new { message = "线路可用", is_available = 1 }
        : new { message = "线路未付费或已过期，请续费后再连接", is_available = 0 });
});

Auth("/api/app/index/changeip", c =>
{
    var l = store.UserLine(c.Me, c.B.Int("lineid"));
    if (l == null) return No("线路不存在");
    if (!Store.Paid(l)) return Ok(View.ChangeIp(0, "线路未付费或已过期", null));
    var speed = c.B.Int("lineSpeed");
    if (speed != 1 && speed != 2) speed = l.Speed;
    var n = store.PickNode(c.B.Int("provinceid", -1), c.B.Int("cityid", -1), c.B.Str("nodecode"), speed);
    if (n == null) return Ok(View.ChangeIp(0, "没有符合条件的节点", null));
    (l.Ip, l.ProvinceId, l.ProvinceName, l.CityId, l.CityName) = (Store.RandomIp(l.Ip), n.ProvinceId, n.ProvinceName, n.CityId, n.CityName);
    return Ok(View.ChangeIp(1, "切换成功", l));
});

Auth("/api/app/index/connectresult", c =>
{
    var l = store.UserLine(c.Me, c.B.Str("linename"));
    if (l == null) return No("线路不存在");
    if (c.B.Int("result") == 1) l.OnlineDevice = c.B.Str("devicecode");
    return Ok();
});

Auth("/api/app/index/disconnect", c =>
{
    var l = store.UserLine(c.Me, c.B.Str("linename"));
    if (l == null) return No("线路不存在");
    l.OnlineDevice = null;
    return Ok();
});

Auth("/api/app/index/heartbeat", c =>
{
    var l = store.UserLine(c.Me, c.B.Int("lineid"));
    if (l == null) return No("线路不存在");
    l.LastBeat = (DateTime.Now, c.B.Str("devicecode"), c.B.Int("seconds"), c.B.Str("windowscode"));
    return Ok();
});

Auth("/api/app/index/checkLine", c =>
{
    var l = store.UserLine(c.Me, c.B.Int("lineid"));
    return l == null ? No("线路不存在") : Ok(l.OnlineDevice == null ? 1 : 0);
});

Auth("/api/app/index/disConnectLine", c =>
{
    var l = store.UserLine(c.Me, c.B.Int("lineid"));
    if (l == null) return No("线路不存在");
    l.OnlineDevice = null;
    return Ok(1);
});

Auth("/api/app/index/orderList", c => Ok(store.Orders.Where(o => o.UserId == c.Me.Id).OrderByDescending(o => o.Created)
    .Select(o => new { orderno = o.No, title = o.Title, price = o.Price, createtime = Store.Fmt(o.Created), endtime = Store.Fmt(o.End) })
    .ToList()));

Auth("/api/app/index/getip", c =>
{
    var ip = c.Http.Connection.RemoteIpAddress;
    if (ip != null && ip.IsIPv4MappedToIPv6) ip = ip.MapToIPv4();
    return Ok(new { ip = ip?.ToString() ?? "", address = "本机网络" });
});

Auth("/api/app/desk/adlist", c => Ok(new[]
{
    new { id = 1, sort = 1, url = c.Base + "/store", image = c.Base + "/static/blank.png" },
    new { id = 2, sort = 2, url = c.Base + "/help", image = c.Base + "/static/blank.png" },
}));

Auth("/api/app/desk/msglist", c => Ok(new[]
{
    new { title = "系统公告", content = "欢迎使用，这是替身服务器的公告。", createtime = "2024-01-01 10:00:00" },
    new { title = "维护通知", content = "节点将于每周二凌晨例行维护。", createtime = "2024-02-01 10:00:00" },
}));

Auth("/api/app/desk/sendauthcode", c =>
{
    store.SendCode(c.Me.Mobile); // scene is not used: every scene sends to the bound mobile
    return Ok();
});

Auth("/api/app/desk/changepwd", c =>
{
    var (code, pwd, re) = (c.B.Str("code"), c.B.Str("password"), c.B.Str("repassword"));
    if (pwd.Length == 0) return No("请输入密码");
    if (pwd != re) return No("两次密码不一致");
    if (!store.TakeCode(c.Me.Mobile, code)) return No("验证码错误");
    c.Me.Password = pwd;
    return Ok();
});

Auth("/api/app/desk/precheckmobile", c =>
{
    if (!store.TakeCode(c.Me.Mobile, c.B.Str("code"))) return No("验证码错误");
    c.Me.PrecheckOk = true;
    return Ok();
});

Auth("/api/app/desk/changemobile", c =>
{
    var (code, m) = (c.B.Str("code"), c.B.Str("mobile"));
    if (!c.Me.PrecheckOk) return No("请先验证原手机号");
    if (!Store.IsMobile(m)) return No("手机号格式错误");
    if (store.UserByMobile(m) != null) return No("手机号已被使用");
    if (!store.TakeCode(m, code)) return No("验证码错误");
    (c.Me.Mobile, c.Me.PrecheckOk) = (m, false);
    return Ok(View.Login(c.Me, c.Token, c.Base));
});

Auth("/api/app/desk/deluser", c =>
{
    store.DeleteUser(c.Me);
    return Ok();
});

Auth("/api/app/index/uploadattachment", c =>
{
    if (c.B.File is not { } f || f.Data.Length == 0) return No("请选择文件");
    var ext = Path.GetExtension(f.Name).ToLowerInvariant();
    var name = Store.Hex(8) + (Regex.IsMatch(ext, @"^\.[a-z0-9]{1,8}$") ? ext : "");
    store.Files[name] = new Upload(f.Data, string.IsNullOrEmpty(f.Type) ? "application/octet-stream" : f.Type);
    return Ok(new { url = c.Base + "/files/" + name });
});

Auth("/api/app/index/workorder", c =>
{
    var (title, content) = (c.B.Str("title").Trim(), c.B.Str("content").Trim());
    if (title.Length == 0 || content.Length == 0) return No("请填写标题和内容");
    store.AddWorkOrder(new WorkOrder
    {
        UserId = c.Me.Id, Title = title, Content = content, ContactType = c.B.Int("contactType"),
        Contact = c.B.Str("contact"), Images = c.B.List("images"), Created = DateTime.Now,
    });
    return Ok();
});

Auth("/api/app/index/workorderlist", c =>
{
    var mine = store.WorkOrders.Where(w => w.UserId == c.Me.Id).OrderByDescending(w => w.Id).ToList();
    return Ok(new
    {
        total = mine.Count,
        list = mine.Select(w => new { id = w.Id, title = w.Title, status = w.Status, createtime = Store.Fmt(w.Created) }).ToList(),
    });
});

Auth("/api/app/index/getworkorder/id/{id}", c =>
{
    var id = int.TryParse(c.Http.Request.RouteValues["id"]?.ToString(), out var i) ? i : 0;
    var w = store.WorkOrders.FirstOrDefault(x => x.Id == id && x.UserId == c.Me.Id);
    if (w == null) return No("工单不存在");
    return Ok(new
    {
        title = w.Title, content = w.Content, images = w.Images,
        replies = w.Replies.Select(r => new { content = r.Content, images = r.Images }).ToList(),
    });
});

// ---- stub-only routes (driven by tests, never by the program) ----
app.MapGet("/stub/smscode", (string? mobile) =>
{
    lock (store)
        return mobile != null && store.LastCodes.TryGetValue(mobile, out var code)
            ? Results.Text(code) : Results.Text("no code sent", statusCode: 404);
});

// Stands in for the user scanning the WeChat QR code with a phone.
app.MapPost("/stub/wxscan", (string? sid, string? mobile) =>
{
    lock (store)
    {
        if (sid == null || !store.Wx.TryGetValue(sid, out var s) || (DateTime.Now - s.Created).TotalSeconds > Store.WxExpire)
            return Results.Text("no such sid, or expired", statusCode: 404);
        if (mobile == null || !Store.IsMobile(mobile)) return Results.Text("bad mobile", statusCode: 400);
        s.UserId = (store.UserByMobile(mobile) ?? store.Register(mobile, "")).Id;
        return Ok(null, "已扫码");
    }
});

// Stands in for the shop's payment: pays the line and records an order.
app.MapPost("/stub/pay", (int? lineid, int? days) =>
{
    lock (store)
    {
        var l = store.Lines.FirstOrDefault(x => x.Id == lineid);
        if (l == null) return Results.Text("no such line", statusCode: 404);
        if (days is not (> 0 and <= 36500)) return Results.Text("days must be 1..36500", statusCode: 400);
        store.Pay(l, days.Value);
        return Ok(View.Line(l, store.IsSelected(l)));
    }
});

// The network check the client GETs once a tunnel is up (its checkUrl setting): code 200 means the network works.
app.MapGet("/check", () => Results.Json(new { code = 200 }));

// ---- files the handed-out URLs point at ----
app.MapGet("/static/blank.png", () => Results.Bytes(Store.BlankPng, "image/png"));
app.MapGet("/files/{name}", (string name) =>
{
    lock (store) return store.Files.TryGetValue(name, out var f) ? Results.Bytes(f.Data, f.ContentType) : Results.NotFound();
});
app.MapGet("/download/lorlatra.exe", () =>
    updateExe == null ? Results.NotFound() : Results.File(updateExe, "application/octet-stream", "lorlatra.exe"));
foreach (var (path, title) in new[] { ("/store", "商城"), ("/help", "帮助中心") })
    app.MapGet(path, () => Results.Content($"<!doctype html><meta charset=utf-8><title>{title}</title><p>{title}（替身页面）</p>", "text/html; charset=utf-8"));

// Stands in for the vendor's real-name web app: webappUrl carries the login token, the form verifies that user.
IResult WebApp(string body) => Results.Content("<!doctype html><meta charset=utf-8><title>实名认证</title>" + body, "text/html; charset=utf-8");
IResult Form(string token, string msg) => WebApp($"<p>{WebUtility.HtmlEncode(msg)}</p><form method=post>"
    + $"<input type=hidden name=token value=\"{WebUtility.HtmlEncode(token)}\"><p>真实姓名 <input name=realName>"
    + "<p>身份证号 <input name=idCard maxlength=18><p><button>提交认证</button></form>");
const string Expired = "<p>链接已失效，请在客户端重新登录</p>";
app.MapGet("/webapp", (string? token) =>
{
    lock (store)
        return store.UserByToken(token ?? "") is not { } u ? WebApp(Expired)
            : u.AuthStatus == 1 ? WebApp("<p>已实名认证</p>") : Form(token!, "请填写真实姓名和身份证号");
});
app.MapPost("/webapp", async (HttpRequest req) =>
{
    var f = await req.ReadFormAsync();
    var token = f["token"].ToString();
    lock (store)
    {
        if (store.UserByToken(token) is not { } u) return WebApp(Expired);
        var err = Verify(u, f["realName"].ToString().Trim(), f["idCard"].ToString().Trim(), u.Mobile);
        return err == null ? WebApp("<p>认证成功，请回到客户端重新登录</p>") : Form(token, err);
    }
});

app.Run();
return 0;
