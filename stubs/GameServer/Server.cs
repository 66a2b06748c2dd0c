// Stand-in for the game's web services: one HttpListener on 127.0.0.1 with all state in memory
// (accounts, catalogue from catalogue.json, orders, uploads, feedback, the ClickAck event log).
// Requests arrive with the game's own paths and queries; the replies are the JSON the game parses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed class Account
    {
        public int Id { get; internal set; }
        /// <summary>The name the account logs in with; for a third-party account "Type:userid".</summary>
        public string LoginAccount { get; internal set; }
        public string UserName { get; internal set; }
        /// <summary>1 account and password; 2 Facebook, 3 WeChat, 4 QQ, 5 Weibo, 6 Google.</summary>
        public int Type { get; internal set; }
        public string Token { get; internal set; }
        public string ShopName { get; internal set; } = string.Empty;
        public string ShopPhone { get; internal set; } = string.Empty;
        public string ShopAddress { get; internal set; } = string.Empty;
        public int PasswordChanges { get; internal set; }
    }

    public sealed class Order
    {
        public string Id { get; internal set; }
        /// <summary>"customized" (orderType 2) or "glaze" (orderType 1).</summary>
        public string Kind { get; internal set; }
        public int UserId { get; internal set; }
        /// <summary>"unpaid", then "paid" (PaymentVerify), "failed" (UpdateOrder type 1) or "cancelled" (type 2).</summary>
        public string State { get; internal set; }
        public int PayType { get; internal set; }
        /// <summary>The studio id of a customized order, the glaze id of a glaze order.</summary>
        public int ItemId { get; internal set; }
        public int Count { get; internal set; }
        public decimal Total { get; internal set; }
        public string Buyer { get; internal set; }
        public string Phone { get; internal set; }
        public string Address { get; internal set; }
        public string Facebook { get; internal set; }
        public string Message { get; internal set; }
        public string ProductPic { get; internal set; }
        public string TradeInfo { get; internal set; }
        public string PayId { get; internal set; }
    }

    public sealed class Feedback
    {
        public string Type { get; internal set; }
        public string Content { get; internal set; }
        public string Contact { get; internal set; }
        /// <summary>One entry per attached photo: its urls by key l, m, o, s.</summary>
        public IReadOnlyList<IReadOnlyDictionary<string, string>> Pictures { get; internal set; }
    }

    public sealed class Upload
    {
        public string Id { get; internal set; }
        public string FileName { get; internal set; }
        public string ContentType { get; internal set; }
        public string Scenario { get; internal set; }
        public byte[] Data { get; internal set; }
    }

    internal sealed class Catalogue
    {
        public decimal Advance;
        public List<StudioEntry> Studios;
        public List<KeywordEntry> Keywords;
        public List<GlazeEntry> Glazes;
    }

    internal sealed class StudioEntry
    {
        public int Id;
        public Dictionary<string, string> Name;
        public decimal PriceMin, PriceMax;
        public string CoverPic, HeadPic;
        public List<string> PicList;
    }

    internal sealed class KeywordEntry
    {
        public int Id;
        public Dictionary<string, string> KeyWord;
    }

    internal sealed class GlazeEntry
    {
        public int Id;
        public Dictionary<string, string> Name;
        public decimal Price, DiscountPrice;
        /// <summary>Units sold; paid glaze orders add to it.</summary>
        public int Amount;
        public List<int> Keywords;
        public string HomepageThumbnail, HomepagePic;
        public List<string> PicList;
        public decimal UnitPrice => DiscountPrice > 0 ? DiscountPrice : Price;
    }

    public class Server : IDisposable
    {
        /// <summary>The key the game signs PaymentVerify and UpdateOrder with (SignUtils).</summary>
        const string SignKey = "SIGN_KEY_PLACEHOLDER";
        const string AppId = "standin";

        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly JsonSerializerOptions JsonIn = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
        static readonly byte[] Picture = Png.Blank(64, 64, 235, 235, 235);

        readonly HttpListener listener;
        readonly object gate = new object();
        readonly Catalogue catalogue;
        readonly HashSet<string> pictureNames;
        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
        readonly Dictionary<string, Upload> uploads = new Dictionary<string, Upload>();
        readonly HashSet<string> uploadTokens = new HashSet<string>();
        readonly List<Feedback> feedbacks = new List<Feedback>();
        readonly List<(string Event, string UserId)> clickAcks = new List<(string, string)>();
        readonly List<(string Verb, string Path, string Method)> requests = new List<(string, string, string)>();
        int nextAccountId = 1001, nextOrder = 1, nextUpload = 1;

        public string BaseUrl { get; }

        /// <summary>Accounts by LoginAccount (a copy).</summary>
        public IReadOnlyDictionary<string, Account> Accounts { get { lock (gate) return new Dictionary<string, Account>(accounts); } }
        /// <summary>Orders by order id (a copy).</summary>
        public IReadOnlyDictionary<string, Order> Orders { get { lock (gate) return new Dictionary<string, Order>(orders); } }
        /// <summary>Stored uploads by upload id (a copy).</summary>
        public IReadOnlyDictionary<string, Upload> Uploads { get { lock (gate) return new Dictionary<string, Upload>(uploads); } }
        public IReadOnlyList<Feedback> Feedbacks { get { lock (gate) return feedbacks.ToArray(); } }
        /// <summary>The ClickAck event log in arrival order.</summary>
        public IReadOnlyList<(string Event, string UserId)> ClickAcks { get { lock (gate) return clickAcks.ToArray(); } }
        /// <summary>Every request in arrival order: verb, path, method name (or null).</summary>
        public IReadOnlyList<(string Verb, string Path, string Method)> Requests { get { lock (gate) return requests.ToArray(); } }

        /// <summary>Starts listening on 127.0.0.1; port 0 picks a free port.</summary>
        public static Server Start(int port = 0)
        {
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                HttpListener l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + p + "/");
                l.Prefixes.Add("http://localhost:" + p + "/"); // GAME_SERVER may name the host either way
                try
                {
                    l.Start();
                }
                catch (HttpListenerException) when (port == 0 && attempt < 5)
                {
                    l.Close();
                    continue;
                }
                return new Server(l, p);
            }
        }

        Server(HttpListener listener, int port)
        {
            this.listener = listener;
            BaseUrl = "http://127.0.0.1:" + port;
            string file = Path.Combine(AppContext.BaseDirectory, "catalogue.json");
            catalogue = JsonSerializer.Deserialize<Catalogue>(File.ReadAllText(file), JsonIn);
            pictureNames = new HashSet<string>(
                catalogue.Studios.SelectMany(s => new[] { s.CoverPic, s.HeadPic }.Concat(s.PicList))
                .Concat(catalogue.Glazes.SelectMany(g => new[] { g.HomepageThumbnail, g.HomepagePic }.Concat(g.PicList))));
            Task.Run(Loop);
        }

        public void Dispose()
        {
            try { listener.Close(); } catch (ObjectDisposedException) { }
        }

        static int FreePort()
        {
            TcpListener t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int port = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return port;
        }

        async Task Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        sealed class Reply
        {
            public int Status = 200;
            public string Type = "application/json; charset=utf-8";
            public byte[] Body;
        }

        void Serve(HttpListenerContext ctx)
        {
            Reply reply;
            try
            {
                Req r = Req.Read(ctx.Request);
                lock (gate)
                {
                    requests.Add((r.Verb, r.Path, r.Method));
                    reply = Dispatch(r);
                }
            }
            catch (Exception e)
            {
                reply = Json(new { code = 500, message = e.Message }, 500);
            }
            try
            {
                ctx.Response.StatusCode = reply.Status;
                ctx.Response.ContentType = reply.Type;
                ctx.Response.ContentLength64 = reply.Body.Length;
                ctx.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        Reply Dispatch(Req r)
        {
            switch (r.Path.ToLowerInvariant())
            {
                case "/handler/user/userhandler.ashx":
                    switch (r.Method)
                    {
                        case "Register": return Register(r);
                        case "Login": return Login(r);
                        case "ThirdLogin": return ThirdLogin(r);
                        case "UpdatePassword": return UpdatePassword(r);
                        case "UpdateBuyerInfo": return UpdateBuyerInfo(r);
                    }
                    break;
                case "/handler/ordersystemhandler.ashx":
                    switch (r.Method)
                    {
                        case "GetStudioList": return GetStudioList(r);
                        case "GetStudioById": return GetStudioById(r);
                        case "GetAdvanceConfig": return Text(catalogue.Advance.ToString(CultureInfo.InvariantCulture));
                        case "GetAllKeyWord": return GetAllKeyWord(r);
                        case "GlazePagingList": return GlazePagingList(r);
                        case "GetGlazeById": return GetGlazeById(r);
                    }
                    break;
                case "/handler/order/orderhandler.ashx":
                    switch (r.Method)
                    {
                        case "CreateCustomizedOrder": return CreateOrder(r, false);
                        case "CreateGlazeOrder": return CreateOrder(r, true);
                        case "PaymentVerify": return PaymentVerify(r);
                        case "UpdateOrder": return UpdateOrder(r);
                    }
                    break;
                case "/handler/log/eventhandler.ashx":
                    if (r.Method == "ClickAck") return ClickAck(r);
                    break;
                case "/api/v1/common/uploadtoken": return UploadToken(r);
                case "/uploadservice/upload": return StoreUpload(r);
                case "/api/v1/user/feedback": return PostFeedback(r);
                default:
                    if (r.Verb == "GET" && r.Path.StartsWith("/img/")) return ServePicture(r);
                    if (r.Verb == "GET" && r.Path.StartsWith("/uploads/")) return ServeUpload(r);
                    break;
            }
            return Json(new { code = 404, message = "No such endpoint: " + r.Path + " " + r.Method }, 404);
        }

        // ------------------------------------------------------------------ accounts

        Reply Register(Req r)
        {
            string name = r["account"]?.Trim();
            if (string.IsNullOrEmpty(name)) return Base(1, "The account name is empty.");
            if (string.IsNullOrEmpty(r["password"])) return Base(1, "The password is empty.");
            if (accounts.ContainsKey(name)) return Base(2, "This account name is already registered.");
            accounts[name] = new Account { Id = nextAccountId++, LoginAccount = name, UserName = name, Type = 1, Token = NewToken() };
            return Base(0, "success");
        }

        /// <summary>The password arrives RSA-encrypted and is not checked: a known name logs in.</summary>
        Reply Login(Req r)
        {
            string name = r["account"]?.Trim();
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(r["password"]) || !accounts.TryGetValue(name, out Account a) || a.Type != 1)
                return Base(3, "The account name or password is wrong.");
            return UserReply(a);
        }

        Reply ThirdLogin(Req r)
        {
            string userId = r["userid"];
            if (string.IsNullOrEmpty(userId)) return Base(4, "The third-party sign-in gave no user id.");
            int type = ThirdPartyType(r["type"]);
            string key = type + ":" + userId;
            if (!accounts.TryGetValue(key, out Account a))
            {
                a = new Account { Id = nextAccountId++, LoginAccount = key, UserName = userId, Type = type, Token = NewToken() };
                accounts[key] = a;
            }
            if (!string.IsNullOrEmpty(r["nickname"])) a.UserName = r["nickname"];
            return UserReply(a);
        }

        /// <summary>Type numbers as UIPagePersonal shows them; a number is taken as it is.</summary>
        static int ThirdPartyType(string type)
        {
            if (int.TryParse(type, out int n)) return n;
            switch ((type ?? string.Empty).ToLowerInvariant())
            {
                case "facebook": return 2;
                case "wechat": return 3;
                case "qq": return 4;
                case "sina": case "weibo": return 5;
                case "google": return 6;
                default: return 0;
            }
        }

        Reply UpdatePassword(Req r)
        {
            Account a = Authed(r);
            if (a == null) return LoggedOut();
            if (a.Type != 1) return Base(5, "This account signs in through a third party and has no password.");
            if (string.IsNullOrEmpty(r["oldPwd"]) || string.IsNullOrEmpty(r["newPwd"]) || string.IsNullOrEmpty(r["newConfimPwd"]))
                return Base(1, "The password is empty.");
            a.PasswordChanges++;
            return Base(0, "success");
        }

        Reply UpdateBuyerInfo(Req r)
        {
            Account a = Authed(r);
            if (a == null) return LoggedOut();
            if (string.IsNullOrEmpty(r["buyer"]) || string.IsNullOrEmpty(r["phone"]) || string.IsNullOrEmpty(r["address"]))
                return Base(6, "The buyer's name, phone and address are all needed.");
            a.ShopName = r["buyer"];
            a.ShopPhone = r["phone"];
            a.ShopAddress = r["address"];
            return Base(0, "success");
        }

        /// <summary>The account whose id is the request's uid and whose token it carries, else null.</summary>
        Account Authed(Req r)
        {
            if (!int.TryParse(r["uid"], out int id)) return null;
            Account a = accounts.Values.FirstOrDefault(x => x.Id == id);
            return a != null && !string.IsNullOrEmpty(r["token"]) && r["token"] == a.Token ? a : null;
        }

        Reply UserReply(Account a)
        {
            return Json(new
            {
                code = 0,
                message = "success",
                User = new { a.Id, a.UserName, a.LoginAccount, a.Token, a.Type, a.ShopName, a.ShopPhone, a.ShopAddress }
            });
        }

        static Reply LoggedOut() => Base(1000, "Your login has expired. Please log in again.");

        static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

        // ------------------------------------------------------------------ catalogue

        static string Lang(Req r)
        {
            string l = (r["language"] ?? string.Empty).ToUpperInvariant();
            return l == "CHS" || l == "CHT" ? l : "ENG";
        }

        static string Local(Dictionary<string, string> texts, string lang)
        {
            return texts.TryGetValue(lang, out string t) ? t : texts.TryGetValue("ENG", out t) ? t : string.Empty;
        }

        static string PictureUrl(Req r, string name) => "http://" + r.Host + "/img/" + name + ".png";

        object StudioJson(Req r, StudioEntry s)
        {
            return new
            {
                CoverPic = PictureUrl(r, s.CoverPic),
                s.Id,
                Name = Local(s.Name, Lang(r)),
                s.PriceMin,
                s.PriceMax,
                HeadPic = PictureUrl(r, s.HeadPic),
                PicList = s.PicList.Select(p => PictureUrl(r, p)).ToList()
            };
        }

        static (int index, int size) Paging(Req r, int defaultSize)
        {
            int index = int.TryParse(r["pageIndex"], out int i) && i > 0 ? i : 1;
            int size = int.TryParse(r["pageSize"], out int s) && s > 0 ? s : defaultSize;
            return (index, size);
        }

        Reply GetStudioList(Req r)
        {
            var (index, size) = Paging(r, 10);
            var rows = catalogue.Studios.Skip((index - 1) * size).Take(size).Select(s => StudioJson(r, s)).ToList();
            return Json(new { code = 0, message = "success", StudioList = rows, total = catalogue.Studios.Count });
        }

        /// <summary>A Studio object (not a BaseModel); an unknown id answers null.</summary>
        Reply GetStudioById(Req r)
        {
            StudioEntry s = int.TryParse(r["Id"], out int id) ? catalogue.Studios.FirstOrDefault(x => x.Id == id) : null;
            return s == null ? Text("null") : Json(StudioJson(r, s));
        }

        Reply GetAllKeyWord(Req r)
        {
            string lang = Lang(r);
            return Json(new { List = catalogue.Keywords.Select(k => new { k.Id, KeyWord = Local(k.KeyWord, lang) }).ToList() });
        }

        /// <summary>
        /// keyword: comma-separated keyword ids, a glaze must carry all of them; field: Price (the
        /// price shown, the discount price when there is one) or Amount (units sold); order: asc or
        /// desc; paging by pageIndex and pageSize.
        /// </summary>
        Reply GlazePagingList(Req r)
        {
            string lang = Lang(r);
            List<int> wanted = (r["keyword"] ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(k => int.TryParse(k, out int id) ? id : -1).ToList();
            IEnumerable<GlazeEntry> found = catalogue.Glazes.Where(g => wanted.All(g.Keywords.Contains));
            bool byAmount = string.Equals(r["field"], "Amount", StringComparison.OrdinalIgnoreCase);
            bool desc = string.Equals(r["order"], "desc", StringComparison.OrdinalIgnoreCase);
            Func<GlazeEntry, decimal> key = g => byAmount ? g.Amount : g.UnitPrice;
            found = (desc ? found.OrderByDescending(key) : found.OrderBy(key)).ThenBy(g => g.Id);
            List<GlazeEntry> all = found.ToList();
            var (index, size) = Paging(r, 10);
            var rows = all.Skip((index - 1) * size).Take(size).Select(g => new
            {
                HomepageThumbnail = PictureUrl(r, g.HomepageThumbnail),
                g.DiscountPrice,
                g.Id,
                g.Amount,
                Name = Local(g.Name, lang),
                g.Price
            }).ToList();
            return Json(new { pagecount = (all.Count + size - 1) / size, rows, total = all.Count });
        }

        /// <summary>An ItemDetail object; an unknown id answers null.</summary>
        Reply GetGlazeById(Req r)
        {
            GlazeEntry g = int.TryParse(r["id"], out int id) ? catalogue.Glazes.FirstOrDefault(x => x.Id == id) : null;
            if (g == null) return Text("null");
            return Json(new
            {
                HomepagePic = PictureUrl(r, g.HomepagePic),
                g.DiscountPrice,
                g.Id,
                Name = Local(g.Name, Lang(r)),
                PicList = g.PicList.Select(p => PictureUrl(r, p)).ToList(),
                g.Price
            });
        }

        Reply ServePicture(Req r)
        {
            string name = r.Path.Substring("/img/".Length);
            if (!name.EndsWith(".png") || !pictureNames.Contains(name.Substring(0, name.Length - 4)))
                return Json(new { code = 404, message = "No such picture." }, 404);
            return new Reply { Type = "image/png", Body = Picture };
        }

        // ------------------------------------------------------------------ orders

        static Reply OrderFailed(int code, string message) => Json(new { code, message, orderID = string.Empty, tradeInfo = string.Empty });

        /// <summary>
        /// Both creations answer an Order: orderID and tradeInfo (the JSON text handed to the billing
        /// side). A customized order costs the advance; a glaze order the shown price times the amount.
        /// </summary>
        Reply CreateOrder(Req r, bool glaze)
        {
            Account a = Authed(r);
            if (a == null) return OrderFailed(1000, "Your login has expired. Please log in again.");
            if (!int.TryParse(r["payType"], out int payType) || payType < 1 || payType > 3) return OrderFailed(7, "Unknown payment type.");
            if (!int.TryParse(r["amount"], out int count) || count < 1 || count > 100) return OrderFailed(8, "The quantity must be 1 to 100.");
            if (string.IsNullOrEmpty(r["buyer"]) || string.IsNullOrEmpty(r["buyerPhone"]) || string.IsNullOrEmpty(r["buyerAddress"]))
                return OrderFailed(6, "The buyer's name, phone and address are all needed.");
            Order o = new Order
            {
                Kind = glaze ? "glaze" : "customized", UserId = a.Id, State = "unpaid", PayType = payType, Count = count,
                Buyer = r["buyer"], Phone = r["buyerPhone"], Address = r["buyerAddress"],
                Facebook = r["facebook"], Message = r["message"], ProductPic = r["productPic"]
            };
            string subject;
            if (glaze)
            {
                GlazeEntry g = int.TryParse(r["gpid"], out int gid) ? catalogue.Glazes.FirstOrDefault(x => x.Id == gid) : null;
                if (g == null) return OrderFailed(9, "No such glaze.");
                o.ItemId = g.Id;
                o.Total = g.UnitPrice * count;
                subject = Local(g.Name, Lang(r));
            }
            else
            {
                StudioEntry s = int.TryParse(r["studioId"], out int sid) ? catalogue.Studios.FirstOrDefault(x => x.Id == sid) : null;
                if (s == null) return OrderFailed(9, "No such studio.");
                if (UploadOf(r["productPic"]) == null) return OrderFailed(10, "The product picture was not uploaded.");
                o.ItemId = s.Id;
                o.Total = catalogue.Advance;
                subject = Local(s.Name, Lang(r));
            }
            o.Id = (glaze ? "G" : "C") + DateTime.UtcNow.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + (nextOrder++).ToString("D5", CultureInfo.InvariantCulture);
            o.TradeInfo = JsonSerializer.Serialize(new { orderId = o.Id, subject, amount = o.Total, currency = "CNY", payType }, JsonOut);
            orders[o.Id] = o;
            return Json(new { code = 0, message = "success", orderID = o.Id, tradeInfo = o.TradeInfo });
        }

        /// <summary>The order named by orderId, when uid/token, orderType and sign all match; else a reply saying why.</summary>
        Reply CheckOrder(Req r, string signedName, out Order order)
        {
            order = null;
            Account a = Authed(r);
            if (a == null) return LoggedOut();
            if (!orders.TryGetValue(r["orderId"] ?? string.Empty, out Order o) || o.UserId != a.Id) return Base(11, "No such order.");
            if (r["orderType"] != (o.Kind == "glaze" ? "1" : "2")) return Base(12, "The order type does not match.");
            if (r["sign"] != Sign(r, signedName)) return Base(13, "The signature does not match.");
            if (o.State == "paid") return Base(14, "The order is already paid.");
            order = o;
            return null;
        }

        /// <summary>SignUtils: md5 (lower-case hex) of name=value pairs sorted by name, with the sign key.</summary>
        static string Sign(Req r, string signedName)
        {
            string[] names = { "uid", "token", "timestamp", "orderId", signedName };
            string text = string.Concat(names.Select(n => (n, v: r[n])).Append(("key", SignKey))
                .OrderBy(p => p.Item1, StringComparer.Ordinal).Select(p => p.Item1 + "=" + p.Item2));
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        Reply PaymentVerify(Req r)
        {
            Reply refused = CheckOrder(r, "payid", out Order o);
            if (refused != null) return refused;
            o.State = "paid";
            o.PayId = r["payid"];
            if (o.Kind == "glaze") catalogue.Glazes.First(g => g.Id == o.ItemId).Amount += o.Count;
            return Base(0, "success");
        }

        /// <summary>type 1: the payment failed; type 2: it was cancelled.</summary>
        Reply UpdateOrder(Req r)
        {
            Reply refused = CheckOrder(r, "type", out Order o);
            if (refused != null) return refused;
            switch (r["type"])
            {
                case "1": o.State = "failed"; break;
                case "2": o.State = "cancelled"; break;
                default: return Base(15, "Unknown order state.");
            }
            return Base(0, "success");
        }

        // ------------------------------------------------------------------ uploads, feedback, log

        Reply UploadToken(Req r)
        {
            string token = NewToken();
            uploadTokens.Add(token);
            return Json(new
            {
                returnCode = 0,
                returnMessage = "success",
                data = new
                {
                    uploadUrl = "http://" + r.Host + "/uploadService/upload",
                    appId = AppId,
                    thumbnail = "L,M,S",
                    timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture),
                    uid = r["scenario"] ?? string.Empty,
                    watermark = string.Empty,
                    token,
                    uploadPath = "/uploads/"
                }
            });
        }

        static readonly string[] SizeTypes = { "original", "L", "M", "S" };

        /// <summary>Stores the posted file; its four size urls all serve the stored bytes.</summary>
        Reply StoreUpload(Req r)
        {
            if (!uploadTokens.Contains(r["token"] ?? string.Empty) || r["appid"] != AppId)
                return Json(new { return_code = 403, return_message = "The upload token is not valid.", data = (object)null }, 403);
            FilePart f = r.Files.FirstOrDefault(x => x.Field == "file");
            if (f == null || f.Data.Length == 0)
                return Json(new { return_code = 400, return_message = "No file was posted.", data = (object)null }, 400);
            Upload u = new Upload
            {
                Id = (nextUpload++).ToString(CultureInfo.InvariantCulture), FileName = f.FileName,
                ContentType = f.ContentType, Scenario = r["scenario"], Data = f.Data
            };
            uploads[u.Id] = u;
            string ext = Extension(u);
            var urls = SizeTypes.Select(s => new { url = "http://" + r.Host + "/uploads/" + u.Id + "_" + s + "." + ext, filetype = ext, sizetype = s }).ToList();
            return Json(new { return_code = 0, return_message = "success", data = new { img_urls = urls } });
        }

        static string Extension(Upload u)
        {
            string ext = Path.GetExtension(u.FileName ?? string.Empty).TrimStart('.').ToLowerInvariant();
            return ext.Length == 0 ? "png" : ext;
        }

        /// <summary>The stored upload an upload url (any host) names, else null.</summary>
        Upload UploadOf(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            int at = url.IndexOf("/uploads/", StringComparison.Ordinal);
            if (at < 0) return null;
            string file = url.Substring(at + "/uploads/".Length);
            int us = file.IndexOf('_'), dot = file.LastIndexOf('.');
            if (us <= 0 || dot < us) return null;
            if (!uploads.TryGetValue(file.Substring(0, us), out Upload u)) return null;
            return SizeTypes.Contains(file.Substring(us + 1, dot - us - 1)) && file.Substring(dot + 1) == Extension(u) ? u : null;
        }

        Reply ServeUpload(Req r)
        {
            Upload u = UploadOf(r.Path);
            if (u == null) return Json(new { code = 404, message = "No such upload." }, 404);
            return new Reply { Type = u.ContentType ?? "application/octet-stream", Body = u.Data };
        }

        /// <summary>feedbackType, content, refPicUrls (a JSON array of {l, m, o, s}), linkWay.</summary>
        Reply PostFeedback(Req r)
        {
            if (string.IsNullOrEmpty(r["content"])) return Json(new { returnCode = 1, returnMessage = "The feedback is empty." });
            List<IReadOnlyDictionary<string, string>> pictures = new List<IReadOnlyDictionary<string, string>>();
            try
            {
                using JsonDocument doc = JsonDocument.Parse(string.IsNullOrEmpty(r["refPicUrls"]) ? "[]" : r["refPicUrls"]);
                foreach (JsonElement e in doc.RootElement.EnumerateArray())
                    pictures.Add(e.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : null));
            }
            catch (Exception)
            {
                return Json(new { returnCode = 2, returnMessage = "refPicUrls is not a list of pictures." });
            }
            feedbacks.Add(new Feedback { Type = r["feedbackType"], Content = r["content"], Contact = r["linkWay"], Pictures = pictures });
            return Json(new { returnCode = 0, returnMessage = "success" });
        }

        Reply ClickAck(Req r)
        {
            if (string.IsNullOrEmpty(r["event"])) return Base(1, "The event is empty.");
            clickAcks.Add((r["event"], r["userid"]));
            return Base(0, "success");
        }

        // ------------------------------------------------------------------ replies

        static Reply Base(int code, string message) => Json(new { code, message });

        static Reply Json(object o, int status = 200) => new Reply { Status = status, Body = JsonSerializer.SerializeToUtf8Bytes(o, JsonOut) };

        static Reply Text(string s) => new Reply { Type = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(s) };
    }
}
