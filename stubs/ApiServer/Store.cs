// Stand-in for the vendor's API server (a small working replacement written from the client's callers), not the real one.
// In-memory state standing in for the vendor's database: users, tokens, SMS codes, lines, the node table,
// orders, work orders, uploaded files and WeChat scan sessions. Nothing is persisted.
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace ApiServer;

class User
{
    public int Id, AuthStatus, SelectedLine;
    public string Username = "", Mobile = "", Password = "", TrueName = "", CardNo = "";
    public bool PrecheckOk; // set by precheckmobile, used up by changemobile
}

// A "line": one VPN account of a user.
class Line
{
    public int Id, UserId, ProvinceId, CityId, Speed = 1, IsTestLine = 1;
    public string Name = "", ProvinceName = "", CityName = "", Ip = "", LanIp = "", ClientKey = "", ServerKey = "";
    public DateTime Begin, End;
    public string? OnlineDevice; // device the line is connected on, null when offline
    public (DateTime At, string Device, int Seconds, string WindowsCode)? LastBeat;
}

record Node(int ProvinceId, string ProvinceName, int CityId, string CityName, string Code, string Name, int LineType, int IsDefault, int Index);
record Order(int UserId, string No, string Title, string Price, DateTime Created, DateTime End);
record ServerRow(int serverid, string serverip, int serverport, int servertype, string key, int keytype, int sort, int fileurl);
record Upload(byte[] Data, string ContentType);

class WorkOrder
{
    public int Id, UserId, ContactType;
    public int Status => Replies.Count > 0 ? 1 : 0; // 0 待处理 / 1 已回复
    public string Title = "", Content = "", Contact = "";
    public List<string> Images = new();
    public DateTime Created;
    public List<(string Content, List<string> Images)> Replies = new();
}

class WxSession
{
    public string Sid = "", Device = "";
    public DateTime Created;
    public int? UserId; // set once scanned
}

class Store
{
    public const int WxExpire = 120;
    public const string ServerName = "vpn1.stub.invalid"; // nothing connects to it; the tunnel is a stand-in
    public const int ServerPort = 51820;

    // 1x1 white PNG, served as the blank image / QR code.
    public static readonly byte[] BlankPng = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

    public readonly List<User> Users = new();
    public readonly Dictionary<string, int> Tokens = new();            // token -> user id
    public readonly Dictionary<string, string> PendingCodes = new();   // mobile -> unused SMS code
    public readonly Dictionary<string, string> LastCodes = new();      // mobile -> last code sent (for /stub/smscode)
    public readonly List<Line> Lines = new();
    public readonly List<Order> Orders = new();
    public readonly List<WorkOrder> WorkOrders = new();
    public readonly Dictionary<string, WxSession> Wx = new();
    public readonly Dictionary<string, Upload> Files = new();
    public readonly List<Node> Nodes = SeedNodes();
    public readonly List<ServerRow> Servers = new()
    {
        new(1, ServerName, ServerPort, 1, Key(), 0, 1, 4),
        new(2, "vpn2.stub.invalid", ServerPort, 2, Key(), 0, 2, 4),
    };
    int nextUser = 1, nextLine = 1, nextWorkOrder = 1;

    static List<Node> SeedNodes()
    {
        var provinces = new (int Id, string Name, (int Id, string Name)[] Cities)[]
        {
            (11, "北京", new[] { (1101, "北京") }),
            (44, "广东", new[] { (4401, "广州"), (4403, "深圳") }),
            (33, "浙江", new[] { (3301, "杭州"), (3302, "宁波") }),
        };
        var nodes = new List<Node>();
        foreach (var p in provinces)
            foreach (var c in p.Cities)
                foreach (var type in new[] { 1, 2 })
                    foreach (var (isp, k) in new[] { ("电信", 1), ("联通", 2) })
                        nodes.Add(new Node(p.Id, p.Name, c.Id, c.Name, $"n{(type - 1) * 2 + k}",
                            isp + (type == 2 ? "高速" : "") + "1", type, k == 1 ? 1 : 0, nodes.Count));
        return nodes;
    }

    public static bool IsMobile(string s) => Regex.IsMatch(s, @"^1[3-9]\d{9}$");
    public static string Key() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
    public static string Hex(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
    public static string Fmt(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss");
    public static bool Paid(Line l) => l.End > DateTime.Now;
    public static int LeftSeconds(Line l) => (int)Math.Clamp((l.End - DateTime.Now).TotalSeconds, 0, int.MaxValue);

    static readonly int[] FirstOctets = { 58, 59, 60, 61, 101, 106, 110, 111, 112, 113, 114, 115, 116, 117, 118, 119, 120, 121, 122, 123, 124, 125 };
    public static string RandomIp(string old)
    {
        var r = Random.Shared;
        string ip;
        do ip = $"{FirstOctets[r.Next(FirstOctets.Length)]}.{r.Next(256)}.{r.Next(256)}.{r.Next(1, 255)}";
        while (ip == old);
        return ip;
    }

    // SMS: one pending code per mobile; a new send replaces it, an accepted code is used up.
    public void SendCode(string mobile)
    {
        var code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
        PendingCodes[mobile] = code;
        LastCodes[mobile] = code;
    }

    public bool TakeCode(string mobile, string code)
    {
        if (code.Length == 0 || !PendingCodes.TryGetValue(mobile, out var c) || c != code) return false;
        PendingCodes.Remove(mobile);
        return true;
    }

    public User? UserByToken(string token) =>
        token.Length > 0 && Tokens.TryGetValue(token, out var id) ? Users.FirstOrDefault(u => u.Id == id) : null;
    public User? UserByMobile(string mobile) => Users.FirstOrDefault(u => u.Mobile == mobile);

    public string NewToken(User u)
    {
        var t = Hex(16);
        Tokens[t] = u.Id;
        return t;
    }

    // A new user starts unverified (authStatus 0) with one unpaid line named after the account.
    public User Register(string mobile, string password)
    {
        var u = new User { Id = nextUser++, Mobile = mobile, Username = "u" + mobile, Password = password };
        Users.Add(u);
        var name = u.Username;
        while (Lines.Any(l => l.Name == name)) name += "_";
        AddLine(u, name);
        return u;
    }

    // New lines start unpaid: endTime = creation time, placed on the first (default) node.
    public Line AddLine(User u, string name)
    {
        var n = Nodes[0];
        var now = DateTime.Now;
        var id = nextLine++;
        var l = new Line
        {
            Id = id, UserId = u.Id, Name = name, ProvinceId = n.ProvinceId, ProvinceName = n.ProvinceName,
            CityId = n.CityId, CityName = n.CityName, Ip = RandomIp(""), LanIp = $"10.8.{id / 250}.{id % 250 + 2}",
            ClientKey = Key(), ServerKey = Key(), Begin = now, End = now,
        };
        Lines.Add(l);
        return l;
    }

    public void DeleteUser(User u)
    {
        Users.Remove(u);
        Lines.RemoveAll(l => l.UserId == u.Id);
        Orders.RemoveAll(o => o.UserId == u.Id);
        WorkOrders.RemoveAll(w => w.UserId == u.Id);
        foreach (var t in Tokens.Where(kv => kv.Value == u.Id).Select(kv => kv.Key).ToList()) Tokens.Remove(t);
    }

    public Line? UserLine(User u, int id) => Lines.FirstOrDefault(l => l.Id == id && l.UserId == u.Id);
    public Line? UserLine(User u, string name) => Lines.FirstOrDefault(l => l.Name == name && l.UserId == u.Id);
    public bool IsSelected(Line l) => Users.Any(u => u.Id == l.UserId && u.SelectedLine == l.Id);

    // provinceId -1 = anywhere, cityId -1 = a random city among the matches, code "" = any node of the city.
    public Node? PickNode(int provinceId, int cityId, string code, int lineType)
    {
        var c = Nodes.Where(n => n.LineType == lineType && (provinceId == -1 || n.ProvinceId == provinceId)
                                && (code.Length == 0 || n.Code == code)).ToList();
        if (cityId == -1 && c.Count > 0)
        {
            var cities = c.Select(n => n.CityId).Distinct().ToList();
            cityId = cities[Random.Shared.Next(cities.Count)];
        }
        c = c.Where(n => n.CityId == cityId).ToList();
        return c.Count == 0 ? null : c[Random.Shared.Next(c.Count)];
    }

    // Stands in for the shop: a still-running line is extended, an unpaid/expired one runs from now.
    public void Pay(Line l, int days)
    {
        var now = DateTime.Now;
        if (!Paid(l)) { l.Begin = now; l.End = now; }
        l.End = l.End.AddDays(days);
        var no = now.ToString("yyyyMMddHHmmss") + RandomNumberGenerator.GetInt32(1000, 10000);
        Orders.Add(new Order(l.UserId, no, $"{l.Name} 线路{days}天", (days * 1.00m).ToString("0.00"), now, l.End));
    }

    public WorkOrder AddWorkOrder(WorkOrder w)
    {
        w.Id = nextWorkOrder++;
        WorkOrders.Add(w);
        return w;
    }
}
