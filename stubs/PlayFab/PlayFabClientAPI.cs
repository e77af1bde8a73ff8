// Stand-in for PlayFab.PlayFabClientAPI: each call is served by the in-process PlayFabStandIn and answers on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.SharedModels;
using Acc = PlayFab.PlayFabStandIn.Account;
using S = PlayFab.PlayFabStandIn;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        static void Run<T>(PlayFabRequestCommon request, Action<T> resultCallback, Action<PlayFabError> errorCallback, object customData, bool changes, Func<T> work) where T : PlayFabResultCommon
        {
            UnityEngine.Engine.Post(() =>
            {
                T result = null;
                PlayFabError error = null;
                if (S.Offline)
                    error = new PlayFabError { Error = PlayFabErrorCode.ServiceUnavailable, HttpCode = 503, HttpStatus = "ServiceUnavailable", ErrorMessage = "Cannot reach the PlayFab server" };
                else
                {
                    try
                    {
                        result = work();
                        if (changes) S.Save();
                    }
                    catch (PlayFabException e)
                    {
                        error = new PlayFabError { Error = e.Code, HttpCode = e.HttpCode, HttpStatus = e.HttpCode == 401 ? "Unauthorized" : "BadRequest", ErrorMessage = e.Message, ErrorDetails = e.Details };
                    }
                }
                if (error != null)
                {
                    error.CustomData = customData;
                    if (errorCallback != null) errorCallback(error);
                    else UnityEngine.Debug.LogWarning("PlayFab error: " + error.GenerateErrorReport());
                    return;
                }
                result.Request = request;
                result.CustomData = customData;
                if (resultCallback != null) resultCallback(result);
            });
        }

        public static bool IsClientLoggedIn()
        {
            return S.IsLoggedIn;
        }

        // Accounts

        static LoginResult Login(Acc acc, bool created, GetPlayerCombinedInfoRequestParams info)
        {
            var last = acc.LastLogin;
            S.StartSession(acc);
            return new LoginResult { PlayFabId = acc.PlayFabId, SessionTicket = S.SessionTicket, NewlyCreated = created, LastLoginTime = last, InfoResultPayload = S.Payload(acc, info) };
        }

        static LoginResult LoginById(Func<Acc, bool> match, bool? create, Action<Acc> fill, GetPlayerCombinedInfoRequestParams info)
        {
            var acc = S.Server.Accounts.FirstOrDefault(match);
            if (acc != null) return Login(acc, false, info);
            if (create != true) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
            acc = S.NewAccount();
            fill(acc);
            return Login(acc, true, info);
        }

        /// <summary>
        /// extraHeaders is ignored here and in every other call of this stub, whereas the PlayFab
        /// SDK adds those headers to the HTTP request it sends.
        /// </summary>
        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () =>
            {
                S.Check(!string.IsNullOrEmpty(request.Username) && !string.IsNullOrEmpty(request.Password), PlayFabErrorCode.InvalidParams, "Username and Password are required");
                var acc = S.FindByUsername(request.Username);
                if (acc == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
                S.Check(acc.Password == request.Password, PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
                return Login(acc, false, request.InfoRequestParameters);
            });
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () =>
            {
                S.Check(!string.IsNullOrEmpty(request.AndroidDeviceId), PlayFabErrorCode.InvalidParams, "AndroidDeviceId is required", "AndroidDeviceId");
                return LoginById(a => a.AndroidDeviceId == request.AndroidDeviceId, request.CreateAccount, a => a.AndroidDeviceId = request.AndroidDeviceId, request.InfoRequestParameters);
            });
        }

        public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () =>
            {
                var me = S.Me;
                S.Check(me.Username == null, PlayFabErrorCode.AccountAlreadyLinked, "This account already has a username");
                S.Check(S.ValidUsername(request.Username), PlayFabErrorCode.InvalidUsername, "Username must be 3 to 20 letters or digits", "Username");
                S.Check(S.ValidEmail(request.Email), PlayFabErrorCode.InvalidEmailAddress, "Email address is not valid", "Email");
                S.Check(S.ValidPassword(request.Password), PlayFabErrorCode.InvalidPassword, "Password must be 6 to 100 characters", "Password");
                S.Check(S.FindByUsername(request.Username) == null, PlayFabErrorCode.UsernameNotAvailable, "Username not available", "Username");
                S.Check(S.FindByEmail(request.Email) == null, PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available", "Email");
                me.Username = request.Username;
                me.Email = request.Email;
                me.Password = request.Password;
                return new AddUsernamePasswordResult { Username = me.Username };
            });
        }

        public static void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request, Action<SendAccountRecoveryEmailResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () =>
            {
                S.Check(S.ValidEmail(request.Email), PlayFabErrorCode.InvalidEmailAddress, "Email address is not valid", "Email");
                var acc = S.FindByEmail(request.Email);
                if (acc == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "No account with this email address");
                S.Server.RecoveryEmails.Add(new S.RecoveryEmail { Email = request.Email, PlayFabId = acc.PlayFabId, Sent = DateTime.UtcNow });
                return new SendAccountRecoveryEmailResult();
            });
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () =>
            {
                var me = S.Me;
                S.Check(request.DisplayName != null && request.DisplayName.Trim().Length >= 3 && request.DisplayName.Length <= 25, PlayFabErrorCode.InvalidParams, "DisplayName must be 3 to 25 characters", "DisplayName");
                var other = S.FindByDisplayName(request.DisplayName);
                S.Check(other == null || other == me, PlayFabErrorCode.NameNotAvailable, "Name not available", "DisplayName");
                me.DisplayName = request.DisplayName;
                return new UpdateUserTitleDisplayNameResult { DisplayName = me.DisplayName };
            });
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, false, () =>
            {
                var me = S.Me;
                Acc acc = me;
                if (!string.IsNullOrEmpty(request.PlayFabId)) acc = S.Find(request.PlayFabId);
                else if (!string.IsNullOrEmpty(request.Username)) acc = S.FindByUsername(request.Username);
                else if (!string.IsNullOrEmpty(request.Email)) acc = S.FindByEmail(request.Email);
                else if (!string.IsNullOrEmpty(request.TitleDisplayName)) acc = S.FindByDisplayName(request.TitleDisplayName);
                if (acc == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
                return new GetAccountInfoResult { AccountInfo = S.AccountInfo(acc, acc == me) };
            });
        }

        static void Link(Func<Acc, string> get, Action<Acc, string> set, string id, bool? force, string field)
        {
            var me = S.Me;
            S.Check(!string.IsNullOrEmpty(id), PlayFabErrorCode.InvalidParams, field + " is required", field);
            var other = S.Server.Accounts.FirstOrDefault(a => a != me && get(a) == id);
            if (other != null)
            {
                S.Check(force == true, PlayFabErrorCode.LinkedIdentifierAlreadyClaimed, "This " + field + " is already linked to another account", field);
                set(other, null);
            }
            S.Check(get(me) == null || get(me) == id || force == true, PlayFabErrorCode.AccountAlreadyLinked, "The account is already linked to another " + field, field);
            set(me, id);
        }

        static void Unlink(Func<Acc, string> get, Action<Acc, string> set, string id, string field)
        {
            var me = S.Me;
            S.Check(get(me) != null && (string.IsNullOrEmpty(id) || get(me) == id), PlayFabErrorCode.AccountNotLinked, "The account is not linked to this " + field, field);
            set(me, null);
        }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () => { Link(a => a.CustomId, (a, v) => a.CustomId = v, request.CustomId, request.ForceLink, "CustomId"); return new LinkCustomIDResult(); });
        }

        public static void UnlinkCustomID(UnlinkCustomIDRequest request, Action<UnlinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () => { Unlink(a => a.CustomId, (a, v) => a.CustomId = v, request.CustomId, "CustomId"); return new UnlinkCustomIDResult(); });
        }

        public static void UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest request, Action<UnlinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () => { Unlink(a => a.AndroidDeviceId, (a, v) => a.AndroidDeviceId = v, request.AndroidDeviceId, "AndroidDeviceId"); return new UnlinkAndroidDeviceIDResult(); });
        }

        public static void UnlinkGoogleAccount(UnlinkGoogleAccountRequest request, Action<UnlinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () => { Unlink(a => a.GoogleId, (a, v) => a.GoogleId = v, null, "Google account"); return new UnlinkGoogleAccountResult(); });
        }

        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, false, () =>
            {
                var me = S.Me;
                var acc = string.IsNullOrEmpty(request.PlayFabId) ? me : S.Find(request.PlayFabId);
                if (acc == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
                return new GetPlayerCombinedInfoResult { PlayFabId = acc.PlayFabId, InfoResultPayload = S.Payload(acc, request.InfoRequestParameters ?? new GetPlayerCombinedInfoRequestParams()) };
            });
        }

        // User data and title data

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () =>
            {
                var me = S.Me;
                S.Check((request.Data == null || request.Data.Count <= 10) && (request.KeysToRemove == null || request.KeysToRemove.Count <= 10), PlayFabErrorCode.InvalidParams, "At most 10 keys can be updated or removed at once");
                var permission = request.Permission.HasValue ? request.Permission.Value.ToString() : null;
                if (request.Data != null)
                    foreach (var pair in request.Data) S.SetRecord(me.Data, pair.Key, pair.Value, permission);
                if (request.KeysToRemove != null)
                    foreach (var key in request.KeysToRemove) me.Data.Remove(key);
                me.DataVersion++;
                return new UpdateUserDataResult { DataVersion = me.DataVersion };
            });
        }

        static GetUserDataResult UserData(GetUserDataRequest request, bool readOnly)
        {
            var me = S.Me;
            var acc = string.IsNullOrEmpty(request.PlayFabId) ? me : S.Find(request.PlayFabId);
            if (acc == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
            var data = S.Records(readOnly ? acc.ReadOnlyData : acc.Data, request.Keys);
            if (acc != me)
                foreach (var key in data.Where(d => d.Value.Permission != UserDataPermission.Public).Select(d => d.Key).ToList()) data.Remove(key);
            return new GetUserDataResult { Data = data, DataVersion = readOnly ? acc.ReadOnlyDataVersion : acc.DataVersion };
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, false, () => UserData(request, false));
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, false, () =>
            {
                var data = S.TitleData.Where(t => request.Keys == null || request.Keys.Count == 0 || request.Keys.Contains(t.Key)).ToDictionary(t => t.Key, t => t.Value);
                return new GetTitleDataResult { Data = data };
            });
        }

        // Currency, catalog, store, inventory

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, false, () =>
            {
                var me = S.Me;
                // VirtualCurrencyRechargeTimes is always empty here, while PlayFab fills it for
                // currencies that recharge over time.
                return new GetUserInventoryResult
                {
                    Inventory = me.Inventory.Select(S.CopyItem).ToList(),
                    VirtualCurrency = new Dictionary<string, int>(me.Currency),
                    VirtualCurrencyRechargeTimes = new Dictionary<string, VirtualCurrencyRechargeTime>(),
                };
            });
        }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, false, () =>
            {
                var me = S.Me;
                List<StoreItem> store;
                if (!S.Stores.TryGetValue(request.StoreId ?? string.Empty, out store)) store = new List<StoreItem>();
                return new GetStoreItemsResult { StoreId = request.StoreId, CatalogVersion = request.CatalogVersion, Store = Json.JsonWrapper.DeserializeObject<List<StoreItem>>(Json.JsonWrapper.SerializeObject(store)) };
            });
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () =>
            {
                var me = S.Me;
                var cat = S.CatalogFind(request.ItemId);
                if (cat == null) throw new PlayFabException(PlayFabErrorCode.ItemNotFound, "Item " + request.ItemId + " not found in the catalog");
                var prices = cat.VirtualCurrencyPrices;
                if (!string.IsNullOrEmpty(request.StoreId))
                {
                    List<StoreItem> store;
                    if (!S.Stores.TryGetValue(request.StoreId, out store)) throw new PlayFabException(PlayFabErrorCode.StoreNotFound, "Store " + request.StoreId + " not found");
                    var storeItem = store.FirstOrDefault(i => i.ItemId == request.ItemId);
                    if (storeItem != null && storeItem.VirtualCurrencyPrices != null) prices = storeItem.VirtualCurrencyPrices;
                }
                uint price;
                if (prices == null || !prices.TryGetValue(request.VirtualCurrency ?? string.Empty, out price))
                    throw new PlayFabException(PlayFabErrorCode.ItemNotFound, "Item " + request.ItemId + " has no price in " + request.VirtualCurrency);
                S.Check(request.Price == price, PlayFabErrorCode.WrongPrice, "Price " + request.Price + " does not match " + price);
                S.Pay(me, request.VirtualCurrency, (int)price);
                var items = S.GrantItem(me, request.ItemId, 1, null, "Purchased");
                foreach (var i in items) { i.UnitCurrency = request.VirtualCurrency; }
                if (items.Count > 0) items[0].UnitPrice = price;
                return new PurchaseItemResult { Items = items };
            });
        }

        public static void UnlockContainerItem(UnlockContainerItemRequest request, Action<UnlockContainerItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () =>
            {
                var me = S.Me;
                return S.UnlockContainer(me, me.Inventory.FirstOrDefault(i => i.ItemId == request.ContainerItemId));
            });
        }

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () =>
            {
                var me = S.Me;
                S.Check(!string.IsNullOrEmpty(request.ReceiptJson) && !string.IsNullOrEmpty(request.Signature), PlayFabErrorCode.InvalidReceipt, "Receipt or signature missing");
                // Every receipt that has both fields set is still rejected, so no item is ever
                // granted, whereas PlayFab checks the receipt with Google Play and grants the
                // purchased items when it is valid.
                throw new PlayFabException(PlayFabErrorCode.InvalidReceipt, "The stand-in has no Google Play store to verify receipts with");
            });
        }

        static List<PlayerLeaderboardEntry> Page(List<PlayerLeaderboardEntry> all, int start, int? max)
        {
            int count = Math.Min(Math.Max(max ?? 10, 0), 100);
            return all.Skip(Math.Max(start, 0)).Take(count).ToList();
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, false, () =>
            {
                var me = S.Me;
                S.Check(!string.IsNullOrEmpty(request.StatisticName), PlayFabErrorCode.InvalidParams, "StatisticName is required");
                return new GetLeaderboardResult { Leaderboard = Page(S.Ranking(request.StatisticName, S.Server.Accounts), request.StartPosition, request.MaxResultsCount) };
            });
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, false, () =>
            {
                var me = S.Me;
                S.Check(!string.IsNullOrEmpty(request.StatisticName), PlayFabErrorCode.InvalidParams, "StatisticName is required");
                var player = string.IsNullOrEmpty(request.PlayFabId) ? me : S.Find(request.PlayFabId);
                if (player == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
                var all = S.Ranking(request.StatisticName, S.Server.Accounts, player);
                int count = Math.Min(Math.Max(request.MaxResultsCount ?? 10, 0), 100);
                int at = all.FindIndex(e => e.PlayFabId == player.PlayFabId);
                int start = Math.Max(0, Math.Min(at - count / 2, all.Count - count));
                return new GetLeaderboardAroundPlayerResult { Leaderboard = all.Skip(start).Take(count).ToList() };
            });
        }

        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, false, () =>
            {
                var me = S.Me;
                S.Check(!string.IsNullOrEmpty(request.StatisticName), PlayFabErrorCode.InvalidParams, "StatisticName is required");
                var group = me.Friends.Select(f => S.Find(f.PlayFabId)).Where(a => a != null).ToList();
                group.Add(me);
                return new GetLeaderboardResult { Leaderboard = Page(S.Ranking(request.StatisticName, group, me), request.StartPosition, request.MaxResultsCount) };
            });
        }

        // Friends

        public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () =>
            {
                var me = S.Me;
                Acc friend = null;
                if (!string.IsNullOrEmpty(request.FriendPlayFabId)) friend = S.Find(request.FriendPlayFabId);
                else if (!string.IsNullOrEmpty(request.FriendUsername)) friend = S.FindByUsername(request.FriendUsername);
                else if (!string.IsNullOrEmpty(request.FriendEmail)) friend = S.FindByEmail(request.FriendEmail);
                else if (!string.IsNullOrEmpty(request.FriendTitleDisplayName)) friend = S.FindByDisplayName(request.FriendTitleDisplayName);
                else throw new PlayFabException(PlayFabErrorCode.InvalidParams, "A friend identifier is required");
                if (friend == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
                S.Check(friend != me, PlayFabErrorCode.InvalidParams, "Cannot add yourself as a friend");
                S.Check(me.Friends.All(f => f.PlayFabId != friend.PlayFabId), PlayFabErrorCode.UsersAlreadyFriends, "Users are already friends");
                me.Friends.Add(new S.Friend { PlayFabId = friend.PlayFabId });
                return new AddFriendResult { Created = true };
            });
        }

        public static void RemoveFriend(RemoveFriendRequest request, Action<RemoveFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () =>
            {
                var me = S.Me;
                int removed = me.Friends.RemoveAll(f => f.PlayFabId == request.FriendPlayFabId);
                S.Check(removed > 0, PlayFabErrorCode.AccountNotFound, "Not a friend");
                return new RemoveFriendResult();
            });
        }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, false, () =>
            {
                var me = S.Me;
                var list = new List<ClientModels.FriendInfo>();
                foreach (var f in me.Friends)
                {
                    var acc = S.Find(f.PlayFabId);
                    if (acc == null) continue;
                    list.Add(new ClientModels.FriendInfo { FriendPlayFabId = acc.PlayFabId, Username = acc.Username, TitleDisplayName = acc.DisplayName, Tags = new List<string>(f.Tags), Profile = S.Profile(acc) });
                }
                return new GetFriendsListResult { Friends = list };
            });
        }

        // Characters

        public static void GetAllUsersCharacters(ListUsersCharactersRequest request, Action<ListUsersCharactersResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, false, () =>
            {
                var me = S.Me;
                var acc = string.IsNullOrEmpty(request.PlayFabId) ? me : S.Find(request.PlayFabId);
                if (acc == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
                return new ListUsersCharactersResult { Characters = S.CharacterList(acc) };
            });
        }

        static GetCharacterDataResult CharacterData(GetCharacterDataRequest request, bool readOnly)
        {
            var me = S.Me;
            var acc = string.IsNullOrEmpty(request.PlayFabId) ? me : S.Find(request.PlayFabId);
            if (acc == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
            var ch = acc.Characters.FirstOrDefault(c => c.CharacterId == request.CharacterId);
            if (ch == null) throw new PlayFabException(PlayFabErrorCode.CharacterNotFound, "Character not found");
            return new GetCharacterDataResult { CharacterId = ch.CharacterId, Data = S.Records(readOnly ? ch.ReadOnlyData : ch.Data, request.Keys) };
        }

        public static void GetCharacterReadOnlyData(GetCharacterDataRequest request, Action<GetCharacterDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, false, () => CharacterData(request, true));
        }

        // Cloud script and events

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, true, () => PlayFabCloudScript.Execute(S.Me, request));
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, false, () =>
            {
                var me = S.Me;
                S.Check(!string.IsNullOrEmpty(request.EventName), PlayFabErrorCode.InvalidParams, "EventName is required");
                S.Events.Add(new S.WrittenEvent { PlayFabId = me.PlayFabId, EventName = request.EventName, Body = request.Body });
                return new WriteEventResponse { EventId = S.NewId() };
            });
        }

        public static void LogEvent(LogEventRequest request, Action<LogEventResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Run(request, resultCallback, errorCallback, customData, false, () =>
            {
                var me = S.Me;
                S.Check(!string.IsNullOrEmpty(request.EventName), PlayFabErrorCode.InvalidParams, "EventName is required");
                S.Events.Add(new S.WrittenEvent { PlayFabId = me.PlayFabId, EventName = request.EventName, Body = request.Body });
                return new LogEventResult();
            });
        }
    }
}
