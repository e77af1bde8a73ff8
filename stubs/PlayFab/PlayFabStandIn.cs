// Stand-in for the PlayFab title's server: accounts, data, currency, catalog, stores, inventory, statistics, friends and characters, kept in persistentDataPath/playfab-standin.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab
{
    public class PlayFabException : Exception
    {
        public PlayFabErrorCode Code;
        public int HttpCode;
        public Dictionary<string, List<string>> Details;

        public PlayFabException(PlayFabErrorCode code, string message, int httpCode = 400) : base(message)
        {
            Code = code;
            HttpCode = httpCode;
        }
    }

    public static class PlayFabStandIn
    {
        public static bool Offline;
        public const string StateFileName = "playfab-standin.json";

        public class Record
        {
            public string Value;
            public DateTime LastUpdated;
            public string Permission = "Private";
        }

        public class Character
        {
            public string CharacterId;
            public string CharacterName;
            public string CharacterType;
            public Dictionary<string, Record> Data = new Dictionary<string, Record>();
            public Dictionary<string, Record> ReadOnlyData = new Dictionary<string, Record>();
        }

        public class Friend
        {
            public string PlayFabId;
            public List<string> Tags = new List<string>();
        }

        public class Account
        {
            public string PlayFabId;
            public string Username;
            public string Email;
            public string Password;
            public string DisplayName;
            public string CustomId;
            public string AndroidDeviceId;
            public string IOSDeviceId;
            public string GoogleId;
            public DateTime Created;
            public DateTime? LastLogin;
            public Dictionary<string, Record> Data = new Dictionary<string, Record>();
            public Dictionary<string, Record> ReadOnlyData = new Dictionary<string, Record>();
            public uint DataVersion;
            public uint ReadOnlyDataVersion;
            public Dictionary<string, int> Currency = new Dictionary<string, int>();
            public List<ItemInstance> Inventory = new List<ItemInstance>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public Dictionary<string, uint> StatisticVersions = new Dictionary<string, uint>();
            public List<Friend> Friends = new List<Friend>();
            public List<Character> Characters = new List<Character>();
        }

        public class RecoveryEmail
        {
            public string Email;
            public string PlayFabId;
            public DateTime Sent;
        }

        public class State
        {
            public long NextId = 1;
            public List<Account> Accounts = new List<Account>();
            public List<RecoveryEmail> RecoveryEmails = new List<RecoveryEmail>();
        }

        public class WrittenEvent
        {
            public string PlayFabId;
            public string EventName;
            public Dictionary<string, object> Body;
        }

        static State state;
        static string statePath;
        static string sessionPlayFabId;
        static string sessionTicket;
        static Dictionary<string, string> titleData;
        static List<CatalogItem> catalog;
        static Dictionary<string, List<StoreItem>> stores;
        static Dictionary<string, JArray> dropTables;
        static string dataLoadedFrom;
        public static readonly List<WrittenEvent> Events = new List<WrittenEvent>();

        static readonly JsonSerializerSettings fileSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
        };

        public static string StatePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, StateFileName); } }

        public static State Server
        {
            get
            {
                var path = StatePath;
                if (state == null || statePath != path)
                {
                    statePath = path;
                    state = File.Exists(path) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(path), fileSettings) : new State();
                    if (state == null) state = new State();
                    sessionPlayFabId = null;
                    sessionTicket = null;
                }
                return state;
            }
        }

        public static void Save()
        {
            var s = Server;
            Directory.CreateDirectory(Path.GetDirectoryName(statePath));
            File.WriteAllText(statePath, JsonConvert.SerializeObject(s, fileSettings));
        }

        public static void Reset()
        {
            state = null;
            statePath = null;
            sessionPlayFabId = null;
            sessionTicket = null;
            titleData = null;
            catalog = null;
            stores = null;
            dropTables = null;
            dataLoadedFrom = null;
            Events.Clear();
            Offline = false;
        }

        public static string LoggedInPlayFabId { get { var s = Server; return sessionPlayFabId; } }
        public static bool IsLoggedIn { get { return LoggedInPlayFabId != null; } }
        public static string SessionTicket { get { return sessionTicket; } }

        public static void SetSessionTicket(string ticket)
        {
            var s = Server;
            if (string.IsNullOrEmpty(ticket) || ticket != sessionTicket)
            {
                sessionPlayFabId = null;
                sessionTicket = null;
            }
        }

        internal static string NewId()
        {
            var s = Server;
            return (0x5F0000000000 + s.NextId++).ToString("X");
        }

        internal static void StartSession(Account acc)
        {
            sessionPlayFabId = acc.PlayFabId;
            sessionTicket = acc.PlayFabId + "-" + Guid.NewGuid().ToString("N").Substring(0, 16);
            acc.LastLogin = DateTime.UtcNow;
        }

        internal static Account Me
        {
            get
            {
                var id = LoggedInPlayFabId;
                var acc = id == null ? null : Find(id);
                if (acc == null) throw new PlayFabException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method", 401);
                return acc;
            }
        }

        public static Account Find(string playFabId)
        {
            return Server.Accounts.FirstOrDefault(a => a.PlayFabId == playFabId);
        }

        public static Account FindByUsername(string username)
        {
            if (string.IsNullOrEmpty(username)) return null;
            return Server.Accounts.FirstOrDefault(a => a.Username != null && string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase));
        }

        public static Account FindByEmail(string email)
        {
            if (string.IsNullOrEmpty(email)) return null;
            return Server.Accounts.FirstOrDefault(a => a.Email != null && string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        public static Account FindByDisplayName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            return Server.Accounts.FirstOrDefault(a => a.DisplayName != null && string.Equals(a.DisplayName, name, StringComparison.OrdinalIgnoreCase));
        }

        internal static Account NewAccount()
        {
            var acc = new Account { PlayFabId = NewId(), Created = DateTime.UtcNow };
            foreach (var pair in StartingCurrency()) acc.Currency[pair.Key] = pair.Value;
            Server.Accounts.Add(acc);
            return acc;
        }

        static Dictionary<string, int> StartingCurrency()
        {
            var result = new Dictionary<string, int> { { "C1", 0 }, { "C2", 0 } };
            string json;
            if (TitleData.TryGetValue("StartingCurrency", out json) && !string.IsNullOrEmpty(json))
                foreach (var pair in JsonWrapper.DeserializeObject<Dictionary<string, int>>(json)) result[pair.Key] = pair.Value;
            return result;
        }

        static string DataFile(string name)
        {
            var dir = UnityEngine.Engine.DataPath;
            if (string.IsNullOrEmpty(dir)) return null;
            var path = Path.Combine(dir, name);
            return File.Exists(path) ? path : null;
        }

        static void LoadData()
        {
            var dir = UnityEngine.Engine.DataPath ?? string.Empty;
            if (titleData != null && dataLoadedFrom == dir) return;
            dataLoadedFrom = dir;
            titleData = new Dictionary<string, string>();
            catalog = new List<CatalogItem>();
            stores = new Dictionary<string, List<StoreItem>>();
            dropTables = new Dictionary<string, JArray>();
            var folder = Path.Combine(dir, "titledata");
            if (Directory.Exists(folder))
                foreach (var file in Directory.GetFiles(folder, "*.json"))
                    foreach (var p in JObject.Parse(File.ReadAllText(file)))
                        titleData[p.Key] = p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None);
            var path = DataFile("catalog.json");
            if (path != null)
            {
                var token = JsonWrapper.Parse(File.ReadAllText(path));
                if (token is JObject && token["DropTables"] != null)
                    foreach (JObject t in token["DropTables"]) dropTables[(string)t["TableId"]] = (JArray)t["Nodes"];
                if (token is JObject && token["Catalog"] != null) token = token["Catalog"];
                catalog = token.ToObject<List<CatalogItem>>();
            }
            path = DataFile("stores.json");
            if (path != null)
            {
                var token = JsonWrapper.Parse(File.ReadAllText(path));
                if (token is JArray)
                    foreach (JObject s in token) stores[(string)s["StoreId"]] = s["Store"].ToObject<List<StoreItem>>();
                else
                    foreach (var p in (JObject)token) stores[p.Key] = p.Value.ToObject<List<StoreItem>>();
            }
        }

        public static Dictionary<string, string> TitleData { get { LoadData(); return titleData; } }
        public static List<CatalogItem> Catalog { get { LoadData(); return catalog; } }
        public static Dictionary<string, List<StoreItem>> Stores { get { LoadData(); return stores; } }

        public static CatalogItem CatalogFind(string itemId)
        {
            return Catalog.FirstOrDefault(c => c.ItemId == itemId);
        }

        public static T TitleJson<T>(string key, T fallback)
        {
            string json;
            if (TitleData.TryGetValue(key, out json) && !string.IsNullOrEmpty(json)) return JsonWrapper.DeserializeObject<T>(json);
            return fallback;
        }

        // Records and data

        internal static Dictionary<string, UserDataRecord> Records(Dictionary<string, Record> source, List<string> keys)
        {
            var result = new Dictionary<string, UserDataRecord>();
            foreach (var pair in source)
            {
                if (keys != null && keys.Count > 0 && !keys.Contains(pair.Key)) continue;
                result[pair.Key] = new UserDataRecord
                {
                    Value = pair.Value.Value,
                    LastUpdated = pair.Value.LastUpdated,
                    Permission = pair.Value.Permission == "Public" ? UserDataPermission.Public : UserDataPermission.Private,
                };
            }
            return result;
        }

        public static void SetRecord(Dictionary<string, Record> target, string key, string value, string permission = null)
        {
            if (value == null) { target.Remove(key); return; }
            Record rec;
            if (!target.TryGetValue(key, out rec)) target[key] = rec = new Record();
            rec.Value = value;
            rec.LastUpdated = DateTime.UtcNow;
            if (permission != null) rec.Permission = permission;
        }

        public static string GetRecord(Dictionary<string, Record> source, string key)
        {
            Record rec;
            return source.TryGetValue(key, out rec) ? rec.Value : null;
        }

        // Currency

        public static int Balance(Account acc, string currency)
        {
            int v;
            return acc.Currency.TryGetValue(currency, out v) ? v : 0;
        }

        public static void AddCurrency(Account acc, string currency, int amount)
        {
            acc.Currency[currency] = Balance(acc, currency) + amount;
        }

        public static void Pay(Account acc, string currency, int amount)
        {
            if (amount < 0) throw new PlayFabException(PlayFabErrorCode.InvalidParams, "Amount must be positive");
            if (Balance(acc, currency) < amount)
                throw new PlayFabException(PlayFabErrorCode.InsufficientFunds, "Insufficient funds: " + currency + " " + Balance(acc, currency) + " < " + amount);
            AddCurrency(acc, currency, -amount);
        }

        // Inventory

        public static ItemInstance CopyItem(ItemInstance i)
        {
            return JsonWrapper.DeserializeObject<ItemInstance>(JsonWrapper.SerializeObject(i));
        }

        public static int OwnedCount(Account acc, string itemId)
        {
            return acc.Inventory.Where(i => i.ItemId == itemId).Sum(i => i.RemainingUses ?? 1);
        }

        public static List<ItemInstance> GrantItem(Account acc, string itemId, int count = 1, string itemClass = null, string annotation = null, string bundleParent = null)
        {
            var granted = new List<ItemInstance>();
            var cat = CatalogFind(itemId);
            int usage = cat != null && cat.Consumable != null && cat.Consumable.UsageCount.HasValue ? (int)cat.Consumable.UsageCount.Value : 0;
            bool stack = cat == null ? itemClass != null : (cat.IsStackable || usage > 0);
            for (int n = 0; n < (stack ? 1 : count); n++)
            {
                var existing = stack ? acc.Inventory.FirstOrDefault(i => i.ItemId == itemId) : null;
                int uses = (usage > 0 ? usage : 1) * (stack ? count : 1);
                if (existing != null)
                {
                    existing.RemainingUses = (existing.RemainingUses ?? 0) + uses;
                    existing.UsesIncrementedBy = uses;
                    granted.Add(CopyItem(existing));
                }
                else
                {
                    var item = new ItemInstance
                    {
                        ItemId = itemId,
                        ItemInstanceId = NewId(),
                        ItemClass = cat != null ? cat.ItemClass : itemClass,
                        CatalogVersion = cat != null ? cat.CatalogVersion : null,
                        DisplayName = cat != null ? cat.DisplayName : itemId,
                        PurchaseDate = DateTime.UtcNow,
                        RemainingUses = (usage > 0 || stack) ? uses : (int?)null,
                        UsesIncrementedBy = (usage > 0 || stack) ? uses : (int?)null,
                        Annotation = annotation,
                        BundleParent = bundleParent,
                    };
                    acc.Inventory.Add(item);
                    granted.Add(CopyItem(item));
                }
                if (cat != null && cat.Bundle != null)
                {
                    var parent = granted[granted.Count - 1].ItemInstanceId;
                    if (cat.Bundle.BundledItems != null)
                        foreach (var sub in cat.Bundle.BundledItems) granted.AddRange(GrantItem(acc, sub, 1, null, annotation, parent));
                    if (cat.Bundle.BundledVirtualCurrencies != null)
                        foreach (var vc in cat.Bundle.BundledVirtualCurrencies) AddCurrency(acc, vc.Key, (int)vc.Value);
                }
            }
            return granted;
        }

        public static int ConsumeItem(Account acc, ItemInstance item, int count)
        {
            if (item == null) throw new PlayFabException(PlayFabErrorCode.ItemNotFound, "Item not found in inventory");
            if (count < 1) throw new PlayFabException(PlayFabErrorCode.InvalidParams, "ConsumeCount must be at least 1");
            int uses = item.RemainingUses ?? 1;
            if (uses < count) throw new PlayFabException(PlayFabErrorCode.InvalidParams, "Not enough remaining uses: " + uses + " < " + count);
            uses -= count;
            if (uses <= 0) acc.Inventory.Remove(item);
            else item.RemainingUses = uses;
            return uses;
        }

        public static bool RemoveItems(Account acc, string itemId, int count)
        {
            if (OwnedCount(acc, itemId) < count) return false;
            while (count > 0)
            {
                var item = acc.Inventory.First(i => i.ItemId == itemId);
                int take = Math.Min(count, item.RemainingUses ?? 1);
                ConsumeItem(acc, item, take);
                count -= take;
            }
            return true;
        }

        public static UnlockContainerItemResult UnlockContainer(Account acc, ItemInstance container)
        {
            if (container == null) throw new PlayFabException(PlayFabErrorCode.ContainerNotOwned, "Container not found in inventory");
            var cat = CatalogFind(container.ItemId);
            if (cat == null || cat.Container == null) throw new PlayFabException(PlayFabErrorCode.InvalidContainerItem, container.ItemId + " is not a container");
            var result = new UnlockContainerItemResult
            {
                UnlockedItemInstanceId = container.ItemInstanceId,
                GrantedItems = new List<ItemInstance>(),
                VirtualCurrency = new Dictionary<string, uint>(),
            };
            if (!string.IsNullOrEmpty(cat.Container.KeyItemId))
            {
                var key = acc.Inventory.FirstOrDefault(i => i.ItemId == cat.Container.KeyItemId);
                if (key == null) throw new PlayFabException(PlayFabErrorCode.KeyNotOwned, "Key " + cat.Container.KeyItemId + " not owned");
                result.UnlockedWithItemInstanceId = key.ItemInstanceId;
                ConsumeItem(acc, key, 1);
            }
            ConsumeItem(acc, container, 1);
            if (cat.Container.ItemContents != null)
                foreach (var id in cat.Container.ItemContents) result.GrantedItems.AddRange(GrantItem(acc, id, 1, null, "Unlocked " + cat.ItemId));
            if (cat.Container.ResultTableContents != null)
                foreach (var table in cat.Container.ResultTableContents) result.GrantedItems.AddRange(GrantItem(acc, DropTableRoll(table), 1, null, "Unlocked " + cat.ItemId));
            if (cat.Container.VirtualCurrencyContents != null)
                foreach (var vc in cat.Container.VirtualCurrencyContents)
                {
                    AddCurrency(acc, vc.Key, (int)vc.Value);
                    result.VirtualCurrency[vc.Key] = vc.Value;
                }
            return result;
        }

        // A random result table: one weighted node, a nested table rolled again.
        public static string DropTableRoll(string tableId)
        {
            LoadData();
            JArray nodes;
            if (!dropTables.TryGetValue(tableId, out nodes) || nodes.Count == 0) throw new PlayFabException(PlayFabErrorCode.InvalidItemIdInTable, "No drop table " + tableId);
            int roll = UnityEngine.Random.Range(0, nodes.Sum(n => (int)n["Weight"]));
            foreach (var n in nodes)
            {
                roll -= (int)n["Weight"];
                if (roll < 0) return (string)n["ResultItemType"] == "TableId" ? DropTableRoll((string)n["ResultItem"]) : (string)n["ResultItem"];
            }
            return null;
        }

        // Views

        public static UserAccountInfo AccountInfo(Account acc, bool full)
        {
            // The title info always reports isBanned as false and gives the account's creation
            // time as FirstLogin, whereas the PlayFab service reports the player's actual ban
            // state and first login time.
            return new UserAccountInfo
            {
                PlayFabId = acc.PlayFabId,
                Username = acc.Username,
                Created = acc.Created,
                TitleInfo = new UserTitleInfo { DisplayName = acc.DisplayName, Created = acc.Created, FirstLogin = acc.Created, LastLogin = acc.LastLogin, isBanned = false },
                PrivateInfo = full ? new UserPrivateAccountInfo { Email = acc.Email } : null,
                CustomIdInfo = full && acc.CustomId != null ? new UserCustomIdInfo { CustomId = acc.CustomId } : null,
                AndroidDeviceInfo = full && acc.AndroidDeviceId != null ? new UserAndroidDeviceInfo { AndroidDeviceId = acc.AndroidDeviceId } : null,
                IosDeviceInfo = full && acc.IOSDeviceId != null ? new UserIosDeviceInfo { IosDeviceId = acc.IOSDeviceId } : null,
                GoogleInfo = full && acc.GoogleId != null ? new UserGoogleInfo { GoogleId = acc.GoogleId } : null,
            };
        }

        public static List<CharacterResult> CharacterList(Account acc)
        {
            return acc.Characters.Select(c => new CharacterResult { CharacterId = c.CharacterId, CharacterName = c.CharacterName, CharacterType = c.CharacterType }).ToList();
        }

        public static GetPlayerCombinedInfoResultPayload Payload(Account acc, GetPlayerCombinedInfoRequestParams p)
        {
            if (p == null) return null;
            bool self = acc.PlayFabId == sessionPlayFabId;
            var r = new GetPlayerCombinedInfoResultPayload();
            if (p.GetUserAccountInfo) r.AccountInfo = AccountInfo(acc, self);
            if (p.GetUserInventory) r.UserInventory = acc.Inventory.Select(CopyItem).ToList();
            if (p.GetUserVirtualCurrency)
            {
                r.UserVirtualCurrency = new Dictionary<string, int>(acc.Currency);
                // Recharge times come back empty for every currency here, while the PlayFab
                // service lists recharge times for virtual currencies that are set up with a
                // recharge rate.
                r.UserVirtualCurrencyRechargeTimes = new Dictionary<string, VirtualCurrencyRechargeTime>();
            }
            if (p.GetUserData) { r.UserData = Records(acc.Data, p.UserDataKeys); r.UserDataVersion = acc.DataVersion; }
            if (p.GetUserReadOnlyData) { r.UserReadOnlyData = Records(acc.ReadOnlyData, p.UserReadOnlyDataKeys); r.UserReadOnlyDataVersion = acc.ReadOnlyDataVersion; }
            if (p.GetCharacterList) r.CharacterList = CharacterList(acc);
            if (p.GetTitleData) r.TitleData = TitleData.Where(t => p.TitleDataKeys == null || p.TitleDataKeys.Count == 0 || p.TitleDataKeys.Contains(t.Key)).ToDictionary(t => t.Key, t => t.Value);
            if (p.GetPlayerStatistics)
                r.PlayerStatistics = acc.Statistics.Where(s => p.PlayerStatisticNames == null || p.PlayerStatisticNames.Count == 0 || p.PlayerStatisticNames.Contains(s.Key))
                    .Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value, Version = StatVersion(acc, s.Key) }).ToList();
            if (p.GetPlayerProfile) r.PlayerProfile = Profile(acc);
            return r;
        }

        public static PlayerProfileModel Profile(Account acc)
        {
            return new PlayerProfileModel { PlayerId = acc.PlayFabId, DisplayName = acc.DisplayName, TitleId = PlayFabSettings.TitleId };
        }

        static uint StatVersion(Account acc, string name)
        {
            uint v;
            return acc.StatisticVersions.TryGetValue(name, out v) ? v : 0;
        }

        public static int Stat(Account acc, string name)
        {
            int v;
            return acc.Statistics.TryGetValue(name, out v) ? v : 0;
        }

        public static List<PlayerLeaderboardEntry> Ranking(string statName, IEnumerable<Account> accounts, Account include = null)
        {
            var list = accounts.Where(a => a.Statistics.ContainsKey(statName)).OrderByDescending(a => a.Statistics[statName]).ThenBy(a => a.PlayFabId).ToList();
            if (include != null && !list.Contains(include)) list.Add(include);
            return list.Select((a, i) => new PlayerLeaderboardEntry
            {
                PlayFabId = a.PlayFabId,
                DisplayName = a.DisplayName ?? a.Username,
                StatValue = Stat(a, statName),
                Position = i,
                Profile = Profile(a),
            }).ToList();
        }

        // Validation

        internal static void Check(bool ok, PlayFabErrorCode code, string message, string field = null)
        {
            if (ok) return;
            var e = new PlayFabException(code, message);
            if (field != null) e.Details = new Dictionary<string, List<string>> { { field, new List<string> { message } } };
            throw e;
        }

        internal static bool ValidUsername(string name)
        {
            return !string.IsNullOrEmpty(name) && name.Length >= 3 && name.Length <= 20 && name.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.');
        }

        internal static bool ValidEmail(string email)
        {
            if (string.IsNullOrEmpty(email)) return false;
            int at = email.IndexOf('@');
            return at > 0 && at == email.LastIndexOf('@') && email.IndexOf('.', at) > at + 1 && !email.EndsWith(".") && !email.Contains(" ");
        }

        internal static bool ValidPassword(string password)
        {
            return !string.IsNullOrEmpty(password) && password.Length >= 6 && password.Length <= 100;
        }
    }
}
