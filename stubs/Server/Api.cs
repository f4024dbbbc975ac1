// Stand-in for the app's web server: the /unity/<name> interfaces. The data comes from the JSON
// files of the data folder (config, models, backgrounds, users); points, owned backgrounds and
// the applied background then change in memory only. Every answer is worked out from the
// request's parameters and that data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
    internal class Api
    {
        private static readonly JsonSerializerOptions ReadOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
        };
        private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,   // Chinese text as is
        };
        private static readonly string[] SessionNeeded = { "user_info", "my_background", "buy_3dbg", "active_3dbg", "model_mission" };

        private readonly string host;   // "http://127.0.0.1:<port>", put before the data's paths
        private readonly Config config;
        private readonly Dictionary<string, List<Garment>> models;
        private readonly List<Background> backgrounds;
        private readonly List<User> users;
        private readonly object gate = new object();

        public Api(string dataDir, string host)
        {
            this.host = host;
            config = Load<Config>(dataDir, "config.json");
            models = Load<Dictionary<string, List<Garment>>>(dataDir, "models.json");
            backgrounds = Load<List<Background>>(dataDir, "backgrounds.json");
            users = Load<List<User>>(dataDir, "users.json");
        }

        private static T Load<T>(string dir, string file) =>
            JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(dir, file)), ReadOptions);

        private static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>The answer, as JSON text, to the interface `name` with the form field `json`.</summary>
        public string Answer(string name, string json)
        {
            Dictionary<string, string> p = Params(json);
            lock (gate)
                return Handle(name, p).ToJsonString(WriteOptions);
        }

        private JsonObject Handle(string name, Dictionary<string, string> p)
        {
            p.TryGetValue("sessionid", out string sid);
            p.TryGetValue("userid", out string uid);
            User user = users.FirstOrDefault(u => u.sessionid == sid && (uid == null || u.userid.ToString() == uid));
            if (user == null && (sid != null || uid != null || SessionNeeded.Contains(name)))
                return Fail(100, "请重新登录");

            switch (name)
            {
                case "config":
                    return Ok(new JsonObject
                    {
                        ["charge_point_1"] = config.charge_point_1,
                        ["charge_point_2"] = config.charge_point_2,
                        ["charge_point_3"] = config.charge_point_3,
                        ["charge_point_4"] = config.charge_point_4,
                    });

                case "user_info":
                    Background applied = backgrounds.FirstOrDefault(b => b.res_id == ActiveId(user));
                    return Ok(new JsonObject
                    {
                        ["userid"] = user.userid,
                        ["phone"] = user.phone,
                        ["nickname"] = user.nickname,
                        ["points"] = user.points,
                        ["sex"] = user.sex,
                        ["background"] = applied == null ? "" : Url(applied.res_asset),
                    });

                case "model_list":
                {
                    string mark = Str(p, "datamark");
                    List<Garment> list = mark != null && models.TryGetValue(mark, out var found) ? found : new List<Garment>();
                    JsonArray page = Page(list, p, GarmentJson, out bool more);
                    return Ok(new JsonObject { ["datamark"] = mark ?? "", ["modellist"] = page }, more);
                }

                case "model_info":
                {
                    int id = Int(p, "res_id");
                    Garment garment = models.Values.SelectMany(l => l).FirstOrDefault(g => g.res_id == id);
                    return garment == null ? Fail(1, "服装不存在") : Ok(GarmentJson(garment));
                }

                case "background_list":
                {
                    JsonArray page = Page(backgrounds, p, BackgroundJson, out bool more);
                    return Ok(page, more);
                }

                case "my_background":
                {
                    int active = ActiveId(user);
                    var mine = user.owned
                        .Select(o => (own: o, bg: backgrounds.FirstOrDefault(b => b.res_id == o.res_id)))
                        .Where(x => x.bg != null).ToList();
                    JsonArray page = Page(mine, p, x =>
                    {
                        JsonObject item = BackgroundJson(x.bg);
                        item["expiretime"] = x.own.expiretime;
                        item["is_active"] = x.bg.res_id == active ? 1 : 0;
                        return item;
                    }, out bool more);
                    return Ok(page, more);
                }

                case "buy_3dbg":
                    return Buy(user, Int(p, "res_id"), Int(p, "buytype"));

                case "active_3dbg":
                {
                    int id = Int(p, "res_id");
                    Owned own = user.owned.FirstOrDefault(o => o.res_id == id);
                    Background bg = backgrounds.FirstOrDefault(b => b.res_id == id);
                    if (own == null || bg == null)
                        return Fail(3, "未拥有该背景");
                    if (!Valid(own))
                        return Fail(3, "背景已过期");
                    user.active_bg = id;
                    return Ok(new JsonObject { ["res_name"] = bg.res_name, ["res_asset"] = Url(bg.res_asset) });
                }

                case "model_mission":
                    return Ok(JsonValue.Create(Int(p, "mission_id")));

                default:
                    return Fail(1, "接口不存在");
            }
        }

        private JsonObject Buy(User user, int id, int buytype)
        {
            Background bg = backgrounds.FirstOrDefault(b => b.res_id == id);
            if (bg == null)
                return Fail(1, "背景不存在");
            int[] prices = { bg.res_price1, bg.res_price2, bg.res_price3, bg.res_price4 };
            int[] days = { config.bg_days_1, config.bg_days_2, config.bg_days_3 };
            if (buytype < 1 || buytype > 4 || (buytype < 4 && prices[buytype - 1] <= 0))
                return Fail(4, "无效的购买方式");
            int price = prices[buytype - 1];
            if (price > user.points)
                return Fail(2, "金币不足");

            user.points -= price;
            Owned own = user.owned.FirstOrDefault(o => o.res_id == id);
            if (own == null)
            {
                own = new Owned { res_id = id, expiretime = -1 };   // -1: not owned yet
                user.owned.Add(own);
            }
            if (buytype == 4)
                own.expiretime = 0;
            else if (own.expiretime != 0)   // a for-ever one stays for ever
                own.expiretime = Math.Max(Now, own.expiretime) + days[buytype - 1] * 86400L;
            return Ok(new JsonObject { ["price"] = price, ["buytype"] = buytype });
        }

        private static bool Valid(Owned own) => own.expiretime == 0 || own.expiretime > Now;

        /// <summary>The user's applied background while it is still owned and unexpired, else 0.</summary>
        private static int ActiveId(User user) =>
            user.owned.Any(o => o.res_id == user.active_bg && Valid(o)) ? user.active_bg : 0;

        private string Url(string path) => string.IsNullOrEmpty(path) ? "" : host + path;

        private JsonObject GarmentJson(Garment g) => new JsonObject
        {
            ["res_id"] = g.res_id,
            ["res_type"] = g.res_type,
            ["res_name"] = g.res_name,
            ["res_img"] = Url(g.res_img),
            ["res_asset"] = Url(g.res_asset),
            ["res_type_other"] = g.res_type_other ?? "",
            ["goods_id"] = g.goods_id,
            ["shop_price"] = g.shop_price ?? "",
        };

        private JsonObject BackgroundJson(Background b) => new JsonObject
        {
            ["res_id"] = b.res_id,
            ["res_name"] = b.res_name,
            ["res_img"] = Url(b.res_img),
            ["res_asset"] = Url(b.res_asset),
            ["res_price1"] = b.res_price1,
            ["res_price2"] = b.res_price2,
            ["res_price3"] = b.res_price3,
            ["res_price4"] = b.res_price4,
        };

        /// <summary>Page `page` (1-based) of `page_size` items; `more` while items remain after it.</summary>
        private static JsonArray Page<T>(List<T> items, Dictionary<string, string> p, Func<T, JsonObject> toJson, out bool more)
        {
            int size = Int(p, "page_size");
            int page = Math.Max(1, Int(p, "page"));
            if (size < 1)
                size = 10;
            long start = (long)(page - 1) * size;
            var array = new JsonArray();
            for (long i = start; i < items.Count && i < start + size; i++)
                array.Add(toJson(items[(int)i]));
            more = start + size < items.Count;
            return array;
        }

        private static JsonObject Ok(JsonNode data, bool? more = null)
        {
            var answer = new JsonObject { ["status"] = new JsonObject { ["succeed"] = 1 }, ["data"] = data };
            if (more.HasValue)
                answer["paginated"] = new JsonObject { ["more"] = more.Value ? 1 : 0 };
            return answer;
        }

        private static JsonObject Fail(int code, string desc) => new JsonObject
        {
            ["status"] = new JsonObject { ["succeed"] = 0, ["error_code"] = code, ["error_desc"] = desc },
        };

        /// <summary>The `json` field's parameters as text (the client sends every value as a string).</summary>
        private static Dictionary<string, string> Params(string json)
        {
            var p = new Dictionary<string, string>();
            if (string.IsNullOrWhiteSpace(json))
                return p;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(json);
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    return p;
                foreach (JsonProperty prop in doc.RootElement.EnumerateObject())
                    p[prop.Name] = prop.Value.ValueKind == JsonValueKind.String ? prop.Value.GetString() : prop.Value.GetRawText();
            }
            catch (JsonException)
            {
                // not JSON: no parameters
            }
            return p;
        }

        private static string Str(Dictionary<string, string> p, string key) => p.TryGetValue(key, out string v) ? v : null;

        private static int Int(Dictionary<string, string> p, string key) =>
            p.TryGetValue(key, out string v) && int.TryParse(v.Trim(), out int n) ? n : 0;
    }

    // The data files' records; field names are the JSON keys.

    internal class Config
    {
        public int charge_point_1, charge_point_2, charge_point_3, charge_point_4;
        public int bg_days_1, bg_days_2, bg_days_3;   // days that background tiers 1..3 give
    }

    internal class Garment
    {
        public int res_id, res_type, goods_id;
        public string res_name, res_img, res_asset, res_type_other, shop_price;
    }

    internal class Background
    {
        public int res_id, res_price1, res_price2, res_price3, res_price4;
        public string res_name, res_img, res_asset;
    }

    internal class User
    {
        public string sessionid, phone, nickname;
        public int userid, points, sex;
        public int active_bg;   // res_id of the applied background, 0 = none
        public List<Owned> owned = new List<Owned>();
    }

    internal class Owned
    {
        public int res_id;
        public long expiretime;   // Unix seconds, 0 = for ever
    }
}
