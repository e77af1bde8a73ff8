// Stand-in for the title's CloudScript (ExecuteCloudScript handlers), working on the PlayFabStandIn state.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;
using Acc = PlayFab.PlayFabStandIn.Account;
using S = PlayFab.PlayFabStandIn;

namespace PlayFab
{
    public class CloudScriptException : Exception
    {
        public CloudScriptException(string message) : base(message) { }
    }

    public static class PlayFabCloudScript
    {
        public delegate object Handler(Acc me, JToken args);

        public static readonly Dictionary<string, Handler> Handlers = new Dictionary<string, Handler>
        {
            { "onPlayerConnected", OnPlayerConnected },
            { "grantBasicHeroCards", GrantBasicHeroCards },
            { "grantNewWarlord", GrantNewWarlord },
            { "updateDecks", UpdateDecks },
            { "deleteDeck", DeleteDeck },
            { "updateHeroSkills", UpdateHeroSkills },
            { "updateCurrentCharacterDeck", UpdateCurrentCharacterDeck },
            { "updatePlayerLastMessageRead", UpdatePlayerLastMessageRead },
            { "validateDeck", ValidateDeck },
            { "sellCard", SellCard },
            { "buyCard", BuyCard },
            { "claimAchievement", ClaimAchievement },
            { "updatePlayerQuests", UpdatePlayerQuests },
            { "updateQuestsProgress", UpdateQuestsProgress },
            { "cancelQuest", CancelQuest },
            { "sendFriendRequest", SendFriendRequest },
            { "updateFriendRequest", UpdateFriendRequest },
            { "onFriendAdded", OnFriendAdded },
            { "sendReferralRequest", SendReferralRequest },
            { "collectReferralGift", CollectReferralGift },
            { "rankedGameStarted", RankedGameStarted },
            { "onRankedMatchOver", OnRankedMatchOver },
            { "onMatchCancelled", OnMatchCancelled },
            { "redeemCoupon", RedeemCoupon },
            { "chooseClosedDeck", ChooseClosedDeck },
            { "payRefreshClosedDecks", PayRefreshClosedDecks },
            { "digMine", DigMine },
            { "collectMineReward", CollectMineReward },
            { "onCardPurchased", OnCardPurchased },
            { "markEventSeen", MarkEventSeen },
            { "payEventEntrance", PayEventEntrance },
            { "onEventStageCompleted", OnEventStageCompleted },
            { "onBattleEventStageFinished", OnBattleEventStageFinished },
            { "collectTournamentReward", CollectTournamentReward },
            { "openBooster", OpenBooster },
            { "createNewBox", CreateNewBox },
            { "updateEndSeason", UpdateEndSeason },
            { "updateEndTournament", UpdateEndTournament },
            { "updateEndClosedDeck", UpdateEndClosedDeck },
        };

        public static ExecuteCloudScriptResult Execute(Acc me, ExecuteCloudScriptRequest request)
        {
            // Revision is always 1 here, whereas PlayFab reports the revision of the CloudScript
            // that ran. The execution time, memory and API-request counts that PlayFab fills in
            // are left at their defaults.
            var result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName, Logs = new List<LogStatement>(), Revision = 1 };
            Handler handler;
            if (string.IsNullOrEmpty(request.FunctionName) || !Handlers.TryGetValue(request.FunctionName, out handler))
            {
                result.Error = new ScriptExecutionError { Error = "CloudScriptNotFound", Message = "No handler named " + request.FunctionName, StackTrace = string.Empty };
                return result;
            }
            var param = request.FunctionParameter == null ? null : JToken.FromObject(request.FunctionParameter);
            var args = param is JObject && ((JObject)param)["clientData"] != null ? param["clientData"] : param;
            if (args != null && args.Type == JTokenType.String)
            {
                var text = ((string)args).Trim();
                if (text.StartsWith("{") || text.StartsWith("[")) args = JsonWrapper.Parse(text);
            }
            currentClientVersion = Str(param, "clientVersion");
            // Only a CloudScriptException or a PlayFabException is turned into a script error in
            // the result. Any other exception from a handler, such as a failed cast of an argument
            // or unparsable JSON, propagates out of Execute. PlayFab instead reports an error
            // thrown by the script as a JavascriptException in the result.
            try
            {
                var value = handler(me, args);
                result.FunctionResult = value == null || value is string ? value : JsonWrapper.ToPlain(JToken.FromObject(value));
            }
            catch (Exception e) when (e is CloudScriptException || e is PlayFabException)
            {
                result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = e.Message, StackTrace = "at " + request.FunctionName };
                result.Logs.Add(new LogStatement { Level = "Error", Message = e.Message });
            }
            return result;
        }

        static void Fail(string message) { throw new CloudScriptException(message); }

        static string Str(JToken t, string key) { var v = t == null || t.Type != JTokenType.Object ? null : t[key]; return v == null || v.Type == JTokenType.Null ? null : (string)v; }
        static int Int(JToken t, string key, int fallback = 0) { var v = t == null || t.Type != JTokenType.Object ? null : t[key]; return v == null || v.Type == JTokenType.Null ? fallback : (int)v; }
        static bool Bool(JToken t, string key) { var v = t == null || t.Type != JTokenType.Object ? null : t[key]; return v != null && v.Type != JTokenType.Null && (bool)v; }
        static string Text(JToken t) { return t == null || t.Type == JTokenType.Null ? null : t.Type == JTokenType.String ? (string)t : t.ToString(Formatting.None); }

        static long NowMs() { return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds; }

        static string RO(Acc me, string key) { return S.GetRecord(me.ReadOnlyData, key); }
        static void SetRO(Acc me, string key, object value) { S.SetRecord(me.ReadOnlyData, key, value as string ?? JsonWrapper.SerializeObject(value)); me.ReadOnlyDataVersion++; }
        static string UD(Acc me, string key) { return S.GetRecord(me.Data, key); }
        static void SetUD(Acc me, string key, object value) { S.SetRecord(me.Data, key, value as string ?? JsonWrapper.SerializeObject(value)); me.DataVersion++; }

        static List<string> StringList(string json) { return string.IsNullOrEmpty(json) ? new List<string>() : JsonWrapper.DeserializeObject<List<string>>(json) ?? new List<string>(); }

        static S.Character Character(Acc me, string id)
        {
            var ch = me.Characters.FirstOrDefault(c => c.CharacterId == id);
            if (ch == null) Fail("Character " + id + " not found");
            return ch;
        }

        static int CardRarity(string cardId)
        {
            var cat = S.CatalogFind(cardId);
            if (cat == null || string.IsNullOrEmpty(cat.CustomData)) return -1;
            var data = JObject.Parse(cat.CustomData);
            var r = data["Rarity"] ?? data["rarity"];
            return r == null ? -1 : (int)r;
        }

        static int CardValue(string cardId, string tableKey)
        {
            var table = S.TitleJson<List<int>>(tableKey, null);
            int rarity = CardRarity(cardId);
            if (table == null || rarity < 0 || rarity >= table.Count) Fail("No " + tableKey + " value known for card " + cardId);
            return table[rarity];
        }

        // Player start

        static object OnPlayerConnected(Acc me, JToken args)
        {
            var season = S.TitleJson<JObject>("CurrentSeason", null) ?? new JObject { { "SeasonNumber", 1 }, { "StatisticName", "RatingA" }, { "PreviousStatisticName", "RatingB" } };
            var statName = (string)season["StatisticName"] ?? "RatingA";
            if (!me.Statistics.ContainsKey(statName)) me.Statistics[statName] = S.TitleJson("StartingRating", 1000);
            string minVersion;
            bool versionValid = true;
            Version client, min;
            if (S.TitleData.TryGetValue("MinClientVersion", out minVersion) && Version.TryParse(minVersion, out min))
                versionValid = Version.TryParse(currentClientVersion ?? string.Empty, out client) && client >= min;
            SetRO(me, "LastSeasonLogin", RO(me, "LastSeasonLogin") ?? ((int)season["SeasonNumber"]).ToString());
            long lastRead;
            long.TryParse(RO(me, "LastMessageReadTime"), out lastRead);
            return new Dictionary<string, object>
            {
                { "Data", new Dictionary<string, string>() },
                { "Events", S.TitleJson<JArray>("Events", new JArray()) },
                { "PackBoxes", PackBoxes(me) },
                { "NewRating", me.Statistics[statName] },
                { "VersionValid", versionValid },
                { "ActiveExpansions", S.TitleJson("ActiveExpansions", 0) },
                { "Promotions", S.TitleJson<JArray>("Promotions", new JArray()) },
                { "NewsGeneral", S.TitleJson<JArray>("NewsGeneral", new JArray()) },
                { "NewsBalance", S.TitleJson<JArray>("NewsBalance", new JArray()) },
                { "LastMessageReadTime", lastRead },
                { "CurrentSeason", season },
            };
        }

        static string currentClientVersion;

        // Warlords and decks

        static object GrantBasicHeroCards(Acc me, JToken args)
        {
            var deckName = Str(args, "deckName");
            var decks = S.TitleJson<Dictionary<string, Dictionary<string, int>>>("StarterDecks", null);
            Dictionary<string, int> cards;
            if (decks == null || deckName == null || !decks.TryGetValue(deckName, out cards)) Fail("Unknown starter deck " + deckName);
            else
            {
                foreach (var c in cards) S.GrantItem(me, c.Key, c.Value, "Card", "Starter deck " + deckName);
                return cards;
            }
            return null;
        }

        static object GrantNewWarlord(Acc me, JToken args)
        {
            var cardId = Str(args, "uniqueId");
            if (string.IsNullOrEmpty(cardId)) Fail("uniqueId is required");
            var owned = me.Characters.FirstOrDefault(c => S.GetRecord(c.ReadOnlyData, "CardId") == cardId);
            if (owned != null) return owned.CharacterId;
            var ch = new S.Character { CharacterId = S.NewId(), CharacterName = Str(args, "cardName") ?? cardId, CharacterType = Str(args, "cardRace") ?? "Warlord" };
            S.SetRecord(ch.ReadOnlyData, "CardId", cardId);
            S.SetRecord(ch.ReadOnlyData, "XP", "0");
            S.SetRecord(ch.ReadOnlyData, "Decks", "{}");
            me.Characters.Add(ch);
            if (Bool(args, "firstHero") || UD(me, "currentHero") == null) SetUD(me, "currentHero", cardId);
            return ch.CharacterId;
        }

        static Dictionary<string, JObject> Decks(S.Character ch)
        {
            return JsonWrapper.DeserializeObject<Dictionary<string, JObject>>(S.GetRecord(ch.ReadOnlyData, "Decks") ?? "{}");
        }

        static object UpdateDecks(Acc me, JToken args)
        {
            var ch = Character(me, Str(args, "characterId"));
            var deckId = Str(args, "deckId");
            var deckJson = Str(args, "deckJson");
            if (string.IsNullOrEmpty(deckId) || string.IsNullOrEmpty(deckJson)) Fail("deckId and deckJson are required");
            var deck = JObject.Parse(deckJson);
            var ticks = deck["LastEditTicks"];
            if (ticks != null) { deck["LastEditTime"] = ticks; deck.Remove("LastEditTicks"); }
            var decks = Decks(ch);
            decks[deckId] = deck;
            S.SetRecord(ch.ReadOnlyData, "Decks", JsonWrapper.SerializeObject(decks));
            return true;
        }

        static object DeleteDeck(Acc me, JToken args)
        {
            var ch = Character(me, Str(args, "characterId"));
            var decks = Decks(ch);
            if (!decks.Remove(Str(args, "deckId") ?? string.Empty)) Fail("Deck " + Str(args, "deckId") + " not found");
            S.SetRecord(ch.ReadOnlyData, "Decks", JsonWrapper.SerializeObject(decks));
            if (S.GetRecord(ch.ReadOnlyData, "CurrentDeck") == Str(args, "deckId")) ch.ReadOnlyData.Remove("CurrentDeck");
            return true;
        }

        static object UpdateHeroSkills(Acc me, JToken args)
        {
            var ch = Character(me, Str(args, "playFabCharacterId"));
            S.SetRecord(ch.ReadOnlyData, "TraitId", Int(args, "heroTrait").ToString());
            S.SetRecord(ch.ReadOnlyData, "DefenseBonusId", Int(args, "defenseBonus").ToString());
            S.SetRecord(ch.ReadOnlyData, "PowerId", Int(args, "heroPower").ToString());
            S.SetRecord(ch.ReadOnlyData, "MercBonusId", Int(args, "mercBonus").ToString());
            return true;
        }

        static object UpdateCurrentCharacterDeck(Acc me, JToken args)
        {
            var ch = Character(me, Str(args, "playFabCharacterId"));
            var deckId = Str(args, "deckId");  // recorded as sent: the game may send it before its upload of that deck arrives
            S.SetRecord(ch.ReadOnlyData, "CurrentDeck", deckId);
            return true;
        }

        static object UpdatePlayerLastMessageRead(Acc me, JToken args)
        {
            var now = NowMs();
            SetRO(me, "LastMessageReadTime", now.ToString());
            return now;
        }

        static object ValidateDeck(Acc me, JToken args)
        {
            var deckText = Str(args, "deck");
            var deck = string.IsNullOrEmpty(deckText) ? null : JsonWrapper.Parse(deckText);
            JToken cards = deck is JObject ? (deck["Cards"] ?? deck["cards"]) : deck;
            if (cards == null) return false;
            var counts = new Dictionary<string, int>();
            if (cards is JObject) foreach (var p in (JObject)cards) counts[p.Key] = (int)p.Value;
            else if (cards is JArray) foreach (var c in cards) { var id = (string)c; counts[id] = (counts.ContainsKey(id) ? counts[id] : 0) + 1; }
            var owner = S.Find(Str(args, "playerPlayfabId") ?? me.PlayFabId) ?? me;
            return counts.All(c => S.OwnedCount(owner, c.Key) >= c.Value);
        }

        // Cards

        static object SellCard(Acc me, JToken args)
        {
            var cards = new Dictionary<string, int>();
            if (Str(args, "cardID") != null) cards[Str(args, "cardID")] = 1;
            else if (args is JObject && args["cards"] is JObject)
                foreach (var p in (JObject)args["cards"]) cards[p.Key] = (int)p.Value;
            if (cards.Count == 0) Fail("No cards to sell");
            int gold = 0;
            foreach (var c in cards)
            {
                if (S.OwnedCount(me, c.Key) < c.Value) Fail("Not enough copies of " + c.Key + " to sell");
                gold += CardValue(c.Key, "CardSellValues") * c.Value;
            }
            foreach (var c in cards) S.RemoveItems(me, c.Key, c.Value);
            S.AddCurrency(me, "C2", gold);
            return new { Gold = gold };
        }

        static object BuyCard(Acc me, JToken args)
        {
            var cardId = Str(args, "cardID");
            if (string.IsNullOrEmpty(cardId)) Fail("cardID is required");
            int price = CardValue(cardId, "CardBuyValues");
            if (S.Balance(me, "C2") < price) Fail("Insufficient funds");
            S.Pay(me, "C2", price);
            S.GrantItem(me, cardId, 1, "Card", "Bought");
            return new { Gold = price };
        }

        static object OnCardPurchased(Acc me, JToken args)
        {
            var cardId = Str(args, "cardId");
            if (string.IsNullOrEmpty(cardId)) Fail("cardId is required");
            S.GrantItem(me, cardId, 1, "Card", "Purchased");
            return cardId;
        }

        static object RedeemCoupon(Acc me, JToken args)
        {
            var code = Text(args);
            var coupons = S.TitleJson<Dictionary<string, List<JObject>>>("Coupons", new Dictionary<string, List<JObject>>());
            List<JObject> prizes;
            if (string.IsNullOrEmpty(code) || !coupons.TryGetValue(code, out prizes)) Fail("Unknown coupon " + code);
            else
            {
                var used = StringList(RO(me, "RedeemedCoupons"));
                if (used.Contains(code)) Fail("Coupon " + code + " already redeemed");
                used.Add(code);
                SetRO(me, "RedeemedCoupons", used);
                foreach (var p in prizes)
                    if ((string)p["ItemClass"] == "Card") S.GrantItem(me, (string)p["ItemId"], p["Quantity"] != null ? (int)p["Quantity"] : 1, "Card", "Coupon " + code);
                    else if ((string)p["ItemClass"] == "Gold") S.AddCurrency(me, "C2", p["Quantity"] != null ? (int)p["Quantity"] : 0);
                return new { grantedItems = prizes };
            }
            return null;
        }

        // Achievements and quests

        static object ClaimAchievement(Acc me, JToken args)
        {
            var name = Str(args, "achievementName");
            int rank = Int(args, "currentRank");
            int gems = Int(args, "gemsPrize");
            if (string.IsNullOrEmpty(name)) Fail("achievementName is required");
            var list = JsonWrapper.DeserializeObject<List<JObject>>(RO(me, "AchievementsData") ?? "[]") ?? new List<JObject>();
            var entry = list.FirstOrDefault(a => (string)a["id"] == name);
            if (entry != null && (int)entry["rank"] > rank) return new { Gems = 0 };
            if (entry == null) list.Add(entry = new JObject { { "id", name } });
            entry["rank"] = rank + 1;
            SetRO(me, "AchievementsData", list);
            S.AddCurrency(me, "C1", Math.Max(gems, 0));
            return new { Gems = Math.Max(gems, 0) };
        }

        class QuestDef { public string uniqueId; public int targetValue; public int reward; public bool isUnique; }

        static List<QuestDef> QuestDefs() { return S.TitleJson("Quests", new List<QuestDef>()); }

        static List<JObject> ActiveQuests(Acc me) { return JsonWrapper.DeserializeObject<List<JObject>>(UD(me, "activeQuests") ?? "[]") ?? new List<JObject>(); }

        static void FillQuests(Acc me, List<JObject> active, string except = null)
        {
            int max = S.TitleJson("MaxActiveQuests", 3);
            var done = StringList(RO(me, "CompletedUniqueQuests"));
            foreach (var def in QuestDefs())
            {
                if (active.Count >= max) break;
                if (def.uniqueId == except || active.Any(q => (string)q["uniqueId"] == def.uniqueId) || (def.isUnique && done.Contains(def.uniqueId))) continue;
                active.Add(new JObject { { "uniqueId", def.uniqueId }, { "initialRawValue", 0 }, { "lastRawValueShown", 0 }, { "isUnique", def.isUnique }, { "isNew", true } });
            }
        }

        static object UpdatePlayerQuests(Acc me, JToken args)
        {
            var sent = args is JArray ? args.ToObject<List<JObject>>() : ActiveQuests(me);
            var defs = QuestDefs();
            var completed = new List<object>();
            var current = new List<JObject>();
            var done = StringList(RO(me, "CompletedUniqueQuests"));
            foreach (var q in sent)
            {
                var def = defs.FirstOrDefault(d => d.uniqueId == (string)q["uniqueId"]);
                if (def != null && (int)q["lastRawValueShown"] - (int)q["initialRawValue"] >= def.targetValue)
                {
                    completed.Add(new { uniqueId = def.uniqueId, reward = def.reward });
                    S.AddCurrency(me, "C1", def.reward);
                    if (def.isUnique) done.Add(def.uniqueId);
                }
                else
                {
                    q["isNew"] = false;
                    current.Add(q);
                }
            }
            SetRO(me, "CompletedUniqueQuests", done);
            FillQuests(me, current);
            SetUD(me, "activeQuests", current.Where(q => !(bool)q["isNew"]).ToList());
            return new { completedQuests = completed, currentQuests = current };
        }

        static object UpdateQuestsProgress(Acc me, JToken args)
        {
            if (!(args is JArray)) Fail("A list of quests is required");
            var updates = args.ToObject<List<JObject>>();
            var active = ActiveQuests(me);
            foreach (var u in updates)
            {
                active.RemoveAll(q => (string)q["uniqueId"] == (string)u["uniqueId"]);
                active.Add(u);
            }
            SetUD(me, "activeQuests", active);
            return true;
        }

        static object CancelQuest(Acc me, JToken args)
        {
            var questId = Str(args, "questId");
            var active = ActiveQuests(me);
            if (active.RemoveAll(q => (string)q["uniqueId"] == questId) == 0) Fail("Quest " + questId + " is not active");
            foreach (var q in active) q["isNew"] = false;
            var cancelled = StringList(RO(me, "CancelledQuests"));
            cancelled.Add(questId);
            var withReplacement = new List<JObject>(active);
            FillQuests(me, withReplacement, questId);
            SetUD(me, "activeQuests", active);
            SetRO(me, "LastTimeQuestCancelled", NowMs().ToString());
            return withReplacement;
        }

        // Friends

        static object SendFriendRequest(Acc me, JToken args)
        {
            var target = S.Find(Text(args));
            if (target == null || target == me || me.Friends.Any(f => f.PlayFabId == target.PlayFabId)) return false;
            var pending = StringList(UD(target, "pendingFriendsRequest"));
            if (pending.Contains(me.PlayFabId)) return false;
            pending.Add(me.PlayFabId);
            SetUD(target, "pendingFriendsRequest", pending);
            var sent = StringList(UD(me, "friendsRequestsSent"));
            if (!sent.Contains(target.PlayFabId)) sent.Add(target.PlayFabId);
            SetUD(me, "friendsRequestsSent", sent);
            return true;
        }

        static object UpdateFriendRequest(Acc me, JToken args)
        {
            var friendId = Str(args, "friendId");
            var pending = StringList(UD(me, "pendingFriendsRequest"));
            if (!pending.Remove(friendId ?? string.Empty)) Fail("No friend request from " + friendId);
            SetUD(me, "pendingFriendsRequest", pending);
            var friend = S.Find(friendId);
            if (friend != null)
            {
                var sent = StringList(UD(friend, "friendsRequestsSent"));
                sent.Remove(me.PlayFabId);
                SetUD(friend, "friendsRequestsSent", sent);
                if (Bool(args, "accept"))
                {
                    var responses = StringList(UD(friend, "pendingFriendsResponse"));
                    if (!responses.Contains(me.PlayFabId)) responses.Add(me.PlayFabId);
                    SetUD(friend, "pendingFriendsResponse", responses);
                }
            }
            return true;
        }

        static object OnFriendAdded(Acc me, JToken args)
        {
            var friendId = Text(args);
            var responses = StringList(UD(me, "pendingFriendsResponse"));
            responses.Remove(friendId ?? string.Empty);
            SetUD(me, "pendingFriendsResponse", responses);
            var sent = StringList(UD(me, "friendsRequestsSent"));
            sent.Remove(friendId ?? string.Empty);
            SetUD(me, "friendsRequestsSent", sent);
            return true;
        }

        // Referrals: the one who names a referrer and the referrer (on collecting the gift) each get the title's
        // "ReferralBooster" item, in its "ReferralBox" pack box.
        static object SendReferralRequest(Acc me, JToken args)
        {
            var target = S.Find(Str(args, "playFabId"));
            if (target == null || target == me || UD(me, "ReferredPerson") != null) return null;
            SetUD(me, "ReferredPerson", target.PlayFabId);
            var gifts = StringList(RO(target, "PendingReferralGifts"));
            gifts.Add(Str(args, "playerName"));
            SetRO(target, "PendingReferralGifts", gifts);
            return ReferralBooster(me);
        }

        static object CollectReferralGift(Acc me, JToken args)
        {
            var gifts = StringList(RO(me, "PendingReferralGifts"));
            if (!gifts.Remove(Text(args) ?? string.Empty)) Fail("No referral gift from " + Text(args));
            SetRO(me, "PendingReferralGifts", gifts);
            return ReferralBooster(me);
        }

        static object ReferralBooster(Acc me)
        {
            string itemId, boxId;
            S.TitleData.TryGetValue("ReferralBooster", out itemId);
            S.TitleData.TryGetValue("ReferralBox", out boxId);
            var box = PackBoxes(me).FirstOrDefault(b => (string)b["itemID"] == boxId);
            if (itemId == null || box == null) Fail("No referral booster in the title data");
            return new Dictionary<string, object> { { "boxData", box }, { "grantedBoosters", S.GrantItem(me, itemId) }, { "catalogItemId", itemId } };
        }

        // Ranked matches

        static string SeasonStat()
        {
            var season = S.TitleJson<JObject>("CurrentSeason", null);
            return season != null && season["StatisticName"] != null ? (string)season["StatisticName"] : "RatingA";
        }

        static object RankedGameStarted(Acc me, JToken args)
        {
            var opponent = Text(args);
            SetRO(me, "LastRankedOpponent", opponent ?? string.Empty);
            SetRO(me, "RankedGameOpen", "true");
            return true;
        }

        static object OnRankedMatchOver(Acc me, JToken args)
        {
            var stat = SeasonStat();
            int step = S.TitleJson("RatingStep", 25);
            bool won = Int(args, "matchWon") == 1;
            int rating = me.Statistics.ContainsKey(stat) ? me.Statistics[stat] : S.TitleJson("StartingRating", 1000);
            int earned = won ? step : -Math.Min(step, rating);
            me.Statistics[stat] = rating + earned;
            var opponent = S.Find(Str(args, "opponentId"));
            int opponentRating = 0, opponentEarned = 0;
            if (opponent != null)
            {
                opponentRating = opponent.Statistics.ContainsKey(stat) ? opponent.Statistics[stat] : S.TitleJson("StartingRating", 1000);
                opponentEarned = won ? -Math.Min(step, opponentRating) : step;
                opponent.Statistics[stat] = opponentRating + opponentEarned;
            }
            int reward = won ? S.TitleJson("RankedWinGems", 0) : 0;
            S.AddCurrency(me, "C1", reward);
            int season = Int(args, "seasonNumber");
            SetRO(me, "LastSeasonPlayed", season.ToString());
            int maxRating;
            if (!int.TryParse(RO(me, "MaxRating"), out maxRating)) maxRating = rating;
            SetRO(me, "MaxRating", Math.Max(maxRating, me.Statistics[stat]).ToString());
            me.ReadOnlyData.Remove("RankedGameOpen");
            return new
            {
                XP = AddHeroXp(me, Int(args, "xpEarn")),
                NewRating = me.Statistics[stat],
                EarnedRating = earned,
                NewOpponentRating = opponentRating + opponentEarned,
                EarnedOpponentRating = opponentEarned,
                Reward = reward,
                LastSeasonPlayed = season,
            };
        }

        static object OnMatchCancelled(Acc me, JToken args)
        {
            me.ReadOnlyData.Remove("RankedGameOpen");
            return true;
        }

        // Closed deck mode

        static object ChooseClosedDeck(Acc me, JToken args)
        {
            var deckId = Str(args, "deckIdChoosed");
            if (string.IsNullOrEmpty(deckId)) Fail("deckIdChoosed is required");
            var offered = StringList(UD(me, "currentClosedDeck"));
            if (offered.Count > 0 && !offered.Contains(deckId)) Fail("Deck " + deckId + " was not offered");
            SetRO(me, "currentClosedDeck", new List<string> { deckId });
            return true;
        }

        static object PayRefreshClosedDecks(Acc me, JToken args)
        {
            int cost = S.TitleJson("CostOfRefreshClosedDecks", -1);
            if (cost < 0) Fail("CostOfRefreshClosedDecks is not set in the title data");
            if (S.Balance(me, "C1") < cost) Fail("Insufficient funds");
            S.Pay(me, "C1", cost);
            me.ReadOnlyData.Remove("currentClosedDeck");
            return new { PayedAmount = cost };
        }

        // Mines

        static ItemInstance Mine(Acc me, JToken args)
        {
            var id = Str(args, "id");
            var mine = me.Inventory.FirstOrDefault(i => i.ItemInstanceId == id && i.ItemClass == "Mine");
            if (mine == null) Fail("Mine " + id + " not found");
            if (mine.CustomData == null) mine.CustomData = new Dictionary<string, string>();
            return mine;
        }

        static object DigMine(Acc me, JToken args)
        {
            var mine = Mine(me, args);
            if (me.Inventory.Any(i => i.ItemClass == "Mine" && i.CustomData != null && i.CustomData.ContainsKey("Active") && i.CustomData["Active"] == "true"))
                Fail("A mine is already being dug");
            var now = NowMs();
            mine.CustomData["StartTime"] = now.ToString();
            mine.CustomData["Active"] = "true";
            mine.CustomData["Time"] = Int(args, "time").ToString();
            mine.CustomData["Reward"] = Int(args, "reward").ToString();
            return new { Data = now };
        }

        static object CollectMineReward(Acc me, JToken args)
        {
            var mine = Mine(me, args);
            string active;
            if (!mine.CustomData.TryGetValue("Active", out active) || active != "true") Fail("Mine is not being dug");
            long start = long.Parse(mine.CustomData["StartTime"]);
            int minutes = int.Parse(mine.CustomData["Time"]);
            if (NowMs() < start + minutes * 60000L) Fail("Mine is not finished yet");
            int reward = int.Parse(mine.CustomData["Reward"]);
            mine.CustomData["Active"] = "false";
            S.AddCurrency(me, "C1", reward);
            return new { Data = reward };
        }

        // Timed events

        static JToken Field(JObject o, string name)
        {
            return o == null ? null : o.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        static JObject EventDef(string eventId)
        {
            var events = S.TitleJson<List<JObject>>("Events", new List<JObject>());
            var def = events.FirstOrDefault(e => (string)Field(e, "uniqueId") == eventId);
            if (def == null) Fail("Unknown event " + eventId);
            return def;
        }

        static Dictionary<string, JObject> ActiveEvents(Acc me)
        {
            return JsonWrapper.DeserializeObject<Dictionary<string, JObject>>(UD(me, "ActiveEvents") ?? "{}") ?? new Dictionary<string, JObject>();
        }

        static JObject EventRecord(Dictionary<string, JObject> events, string eventId)
        {
            JObject rec;
            if (!events.TryGetValue(eventId, out rec))
                events[eventId] = rec = new JObject { { "TimedEventID", eventId }, { "AlreadySeenFlag", false }, { "EventCompletedFlag", false }, { "EventCompletedOnceFlag", false }, { "CurrentStage", 0 }, { "AttemptsLeft", 0 }, { "RankedScore", 0 }, { "NonRankedScore", 0 }, { "AmountPaid", 0 }, { "StagesLost", new JArray() }, { "EventVersion", 0 } };
            return rec;
        }

        static object MarkEventSeen(Acc me, JToken args)
        {
            var eventId = Text(args);
            EventDef(eventId);
            var events = ActiveEvents(me);
            var rec = EventRecord(events, eventId);
            rec["AlreadySeenFlag"] = true;
            SetUD(me, "ActiveEvents", events);
            return rec;
        }

        static object PayEventEntrance(Acc me, JToken args)
        {
            var eventId = Text(args);
            var def = EventDef(eventId);
            int cost = Field(def, "costInGems") != null ? (int)Field(def, "costInGems") : 0;
            if (S.Balance(me, "C1") < cost) Fail("Insufficient funds");
            S.Pay(me, "C1", cost);
            var events = ActiveEvents(me);
            var rec = EventRecord(events, eventId);
            rec["AlreadySeenFlag"] = true;
            rec["EventCompletedFlag"] = false;
            rec["CurrentStage"] = 0;
            rec["AttemptsLeft"] = Field(def, "initialChances") != null ? (int)Field(def, "initialChances") : 1;
            rec["StagesLost"] = new JArray();
            rec["EventVersion"] = Field(def, "currentEventVersion") != null ? (int)Field(def, "currentEventVersion") : 0;
            rec["AmountPaid"] = cost;
            SetUD(me, "ActiveEvents", events);
            return rec;
        }

        // The record of an event the player has entered, with the definition of its stages.
        static JObject EnteredEvent(Dictionary<string, JObject> events, string eventId, out JObject def)
        {
            def = EventDef(eventId);
            JObject rec;
            if (!events.TryGetValue(eventId ?? string.Empty, out rec) || (int)rec["AttemptsLeft"] <= 0)
                Fail("Event " + eventId + " has not been entered");
            return rec;
        }

        // The stage is passed: the next one, or the event completed (as the client's MoveToNextStage).
        static void NextStage(JObject def, JObject rec)
        {
            int count = ((JArray)Field(def, "stageData")).Count;
            string type = (string)Field(def, "eventType");
            if (!(type == "Tournament" && (int)rec["CurrentStage"] >= count)) rec["CurrentStage"] = (int)rec["CurrentStage"] + 1;
            if ((int)rec["CurrentStage"] >= count && type != "ClosedDeck")
            {
                rec["EventCompletedFlag"] = true;
                rec["EventCompletedOnceFlag"] = true;
                if (type != "Tournament") { rec["CurrentStage"] = 0; rec["AttemptsLeft"] = 0; }
            }
        }

        static object OnEventStageCompleted(Acc me, JToken args)
        {
            var eventId = Str(args, "Item1");
            int stage = Int(args, "Item2");
            var events = ActiveEvents(me);
            JObject def;
            var rec = EnteredEvent(events, eventId, out def);
            if ((int)rec["CurrentStage"] != stage) Fail("Event " + eventId + " is at stage " + rec["CurrentStage"] + ", not " + stage);
            var prize = Field((JObject)((JArray)Field(def, "stageData"))[stage], "prizeData") as JObject;
            if (prize == null) Fail("Stage " + stage + " of " + eventId + " has no prize");
            int quantity = Field(prize, "prizeQuantity") != null ? (int)Field(prize, "prizeQuantity") : 1;
            var item = (string)Field(prize, "catalogItem");
            object result = null;
            switch ((string)Field(prize, "prizeType"))
            {
                case "Gems": S.AddCurrency(me, "C1", quantity); result = quantity; break;
                case "Gold": S.AddCurrency(me, "C2", quantity); result = quantity; break;
                case "IndividualCard": S.GrantItem(me, item, quantity, "Card", "Event " + eventId); result = item; break;
                case "MineUnlock": result = S.GrantItem(me, item, 1, "Mine", "Event " + eventId)[0]; break;
                case "WarlordUnlock": result = (string)Field(prize, "boosterArmy"); break;
                default: Fail("Prize " + Field(prize, "prizeType") + " is not served"); break;
            }
            NextStage(def, rec);
            SetUD(me, "ActiveEvents", events);
            return new { PrizeResult = result };
        }

        // The current warlord's XP, with the XP earned added; its new total.
        static int AddHeroXp(Acc me, int earned)
        {
            var hero = me.Characters.FirstOrDefault(c => S.GetRecord(c.ReadOnlyData, "CardId") == UD(me, "currentHero"));
            int xp = 0;
            if (hero != null)
            {
                int.TryParse(S.GetRecord(hero.ReadOnlyData, "XP"), out xp);
                xp += earned;
                S.SetRecord(hero.ReadOnlyData, "XP", xp.ToString());
            }
            return xp;
        }

        static object OnBattleEventStageFinished(Acc me, JToken args)
        {
            var eventId = Str(args, "Item1");
            bool win = Bool(args, "Item2");
            bool restartFromBeginning = Bool(args, "Item4"), tournament = Bool(args, "Item5");
            var events = ActiveEvents(me);
            JObject def;
            var rec = EnteredEvent(events, eventId, out def);
            int xp = AddHeroXp(me, tournament ? 0 : Int(args, "Item3"));  // a tournament match's XP came with onRankedMatchOver
            var lost = rec["StagesLost"] as JArray ?? new JArray();
            int total, best, current;
            int.TryParse(UD(me, "CurrentTournamentTotalVictories"), out total);
            int.TryParse(UD(me, "BestTournamentVictories"), out best);
            int.TryParse(UD(me, "CurrentTournamentVictories"), out current);
            if (!win && tournament)
            {
                lost.Add((int)rec["CurrentStage"]);
                rec["StagesLost"] = lost;
            }
            else if (!win) rec["AttemptsLeft"] = Math.Max(0, (int)rec["AttemptsLeft"] - 1);
            if (tournament)
            {
                if (win) { total++; current++; best = Math.Max(best, current); }
                SetUD(me, "CurrentTournamentTotalVictories", total.ToString());
                SetUD(me, "BestTournamentVictories", best.ToString());
                SetUD(me, "CurrentTournamentVictories", current.ToString());
                var stat = (string)Field(def, "eventStatName");
                if (!string.IsNullOrEmpty(stat)) me.Statistics[stat] = Math.Max(me.Statistics.ContainsKey(stat) ? me.Statistics[stat] : 0, (best + 1) * 10000);
            }
            if (tournament || win && (int)rec["AttemptsLeft"] > 0) NextStage(def, rec);
            else if ((int)rec["AttemptsLeft"] == 0 && restartFromBeginning && (string)Field(def, "eventType") != "ClosedDeck") rec["CurrentStage"] = 0;
            SetUD(me, "ActiveEvents", events);
            return new { attempts = (int)rec["AttemptsLeft"], XP = xp, TournamentTotalVictories = total, CurrentTournamentVictories = current, BestTournamentVictories = best, TournamentRank = 0, StagesLost = lost };
        }

        static object CollectTournamentReward(Acc me, JToken args)
        {
            var pending = JsonWrapper.DeserializeObject<List<JObject>>(UD(me, "PendingRewards") ?? "[]") ?? new List<JObject>();
            var reward = pending.FirstOrDefault(r => (string)r["tournamentDataId"] == Str(args, "tournamentDataId") && (string)r["eventId"] == Str(args, "eventId"));
            if (reward == null) Fail("No pending reward of " + Str(args, "eventId"));
            var results = new List<object>();
            foreach (JObject prize in (JArray)reward["prizes"])
            {
                int quantity = Field(prize, "prizeQuantity") != null ? (int)Field(prize, "prizeQuantity") : 1;
                var type = (string)Field(prize, "prizeType");
                var item = (string)Field(prize, "catalogItem");
                switch (type)
                {
                    case "Gems": S.AddCurrency(me, "C1", quantity); results.Add(new { prizeType = type, prizeValue = quantity.ToString() }); break;
                    case "Gold": S.AddCurrency(me, "C2", quantity); results.Add(new { prizeType = type, prizeValue = quantity.ToString() }); break;
                    case "IndividualCard": S.GrantItem(me, item, quantity, "Card", "Tournament"); results.Add(new { prizeType = type, prizeValue = JsonConvert.SerializeObject(item) }); break;
                    default: Fail("Prize " + type + " is not served"); break;
                }
            }
            pending.Remove(reward);
            SetUD(me, "PendingRewards", pending);
            return results;
        }

        static object UpdateEndTournament(Acc me, JToken args)
        {
            var eventId = Text(args);
            var events = ActiveEvents(me);
            JObject rec;
            // The pending rewards, with the prizes of the player's place in this tournament's statistic (title data "TournamentRewards");
            // a tournament that the player holds no entry of adds none.
            if (events.TryGetValue(eventId ?? string.Empty, out rec))
            {
                events.Remove(eventId);
                SetUD(me, "ActiveEvents", events);
                var stat = (string)Field(EventDef(eventId), "eventStatName");
                int position = stat != null && me.Statistics.ContainsKey(stat) ? S.Ranking(stat, S.Server.Accounts).FindIndex(e => e.PlayFabId == me.PlayFabId) : -1;
                AddPendingReward(me, "TournamentRewards", eventId, eventId, position, rec);
            }
            return JsonWrapper.DeserializeObject<List<object>>(UD(me, "PendingRewards") ?? "[]");
        }

        // The reward of a place (a tournament's rank, an arena run's wins) in the event's table of the title data, added to
        // the player's pending rewards (collected by collectTournamentReward); null when the table gives none.
        static object AddPendingReward(Acc me, string tableKey, string eventId, string rewardEventId, int position, JObject rec)
        {
            var def = EventDef(eventId);
            var table = S.TitleJson<Dictionary<string, JObject>>(tableKey, new Dictionary<string, JObject>());
            var rewards = JsonWrapper.DeserializeObject<List<object>>(UD(me, "PendingRewards") ?? "[]") ?? new List<object>();
            JObject data;
            var range = table.TryGetValue(eventId, out data) ? ((JArray)data["rewards"]).FirstOrDefault(r => (int)r["startRank"] <= position && position <= (int)r["endRank"]) : null;
            object reward = range == null ? null : new { tournamentDataId = (string)data["tournamentDataId"], eventId = rewardEventId, prizes = range["prizes"], position = position, startDate = Field(def, "startDate"), endDate = Field(def, "endDate"), eventVersion = (int)rec["EventVersion"], tier = 0 };
            if (reward != null) rewards.Add(reward);
            SetUD(me, "PendingRewards", rewards);
            return reward;
        }

        static object UpdateEndClosedDeck(Acc me, JToken args)
        {
            var eventId = Text(args);
            var events = ActiveEvents(me);
            JObject rec;
            if (!events.TryGetValue(eventId ?? string.Empty, out rec)) Fail("Event " + eventId + " is not active");
            int wins = (int)rec["CurrentStage"];
            events.Remove(eventId);
            SetUD(me, "ActiveEvents", events);
            int runs, maxWins;
            int.TryParse(RO(me, "ArenaRuns"), out runs);
            int.TryParse(RO(me, "ArenaMaxWins"), out maxWins);
            runs++;
            maxWins = Math.Max(maxWins, wins);
            SetRO(me, "ArenaRuns", runs.ToString());
            SetRO(me, "ArenaMaxWins", maxWins.ToString());
            me.ReadOnlyData.Remove("currentClosedDeck");
            // The arena's prizes for the run's wins (title data "ClosedDeckRewards"), shown as the game shows an "eventId" "ClosedDeck".
            var reward = AddPendingReward(me, "ClosedDeckRewards", eventId, "ClosedDeck", wins, rec);
            return new { Rewards = reward == null ? null : new List<object> { reward }, WinCount = wins, ArenaMaxWins = maxWins, ArenaRuns = runs };
        }

        // Seasons

        static object UpdateEndSeason(Acc me, JToken args)
        {
            var season = S.TitleJson<JObject>("CurrentSeason", null);
            int number = season != null && season["SeasonNumber"] != null ? (int)season["SeasonNumber"] : 1;
            var stat = SeasonStat();
            int rating = me.Statistics.ContainsKey(stat) ? me.Statistics[stat] : S.TitleJson("StartingRating", 1000);
            me.Statistics[stat] = rating;
            SetRO(me, "LastSeasonLogin", number.ToString());
            int legendPoints;
            int.TryParse(RO(me, "LegendPoints"), out legendPoints);
            return new { LastSeasonLogin = number, NewRating = rating, Rewards = (object)null, LegendPoints = legendPoints, HighestPosition = (object)null };
        }

        // Boosters

        static object OpenBooster(Acc me, JToken args)
        {
            var instanceId = Str(args, "itemInstanceId");
            var item = me.Inventory.FirstOrDefault(i => i.ItemInstanceId == instanceId);
            if (item == null) Fail("Booster " + instanceId + " not found in inventory");
            if ((item.RemainingUses ?? 1) < 1) Fail("Booster " + instanceId + " has no packs left");
            var boxes = PackBoxes(me);
            var box = boxes.FirstOrDefault(b => (string)b["itemID"] == Str(args, "boxId"));
            if (box != null) { box["emptySlots"][Int(args, "packIndex")] = true; SetRO(me, "PackBoxes", boxes); }
            return item.ItemId;
        }

        // The boxes of ten packs that the shop shows (title data "PackBoxes"), with the slots opened so far.
        static JArray PackBoxes(Acc me)
        {
            return JsonWrapper.Parse(RO(me, "PackBoxes") ?? Text(S.TitleJson<JArray>("PackBoxes", new JArray()))) as JArray;
        }

        static object CreateNewBox(Acc me, JToken args)
        {
            var boxes = PackBoxes(me);
            var box = boxes.FirstOrDefault(b => (string)b["itemID"] == Str(args, "packBoxId"));
            if (box == null) Fail("No box " + Str(args, "packBoxId"));
            box["emptySlots"] = new JArray(((JArray)box["emptySlots"]).Select(x => false));
            box["legendaryFound"] = false;
            SetRO(me, "PackBoxes", boxes);
            return true;
        }
    }
}
