// Stand-in for the PlayFab SDK models: PlayFab.ClientModels (requests, results, records) and PlayFab.ServerModels (Currency, GrantedItemInstance).
using System;
using System.Collections.Generic;

namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon { }

    public class PlayFabResultCommon
    {
        public PlayFabRequestCommon Request;
        public object CustomData;
    }
}

namespace PlayFab.ClientModels
{
    using PlayFab.SharedModels;

    public enum UserDataPermission { Private, Public }

    public class UserDataRecord
    {
        public string Value;
        public DateTime LastUpdated;
        public UserDataPermission? Permission;
    }

    public class UserTitleInfo
    {
        public string DisplayName;
        public DateTime Created;
        public DateTime? FirstLogin;
        public DateTime? LastLogin;
        public bool? isBanned;
    }

    public class UserPrivateAccountInfo { public string Email; }
    public class UserCustomIdInfo { public string CustomId; }
    public class UserAndroidDeviceInfo { public string AndroidDeviceId; }
    public class UserIosDeviceInfo { public string IosDeviceId; }
    public class UserGoogleInfo { public string GoogleId; }

    /// <summary>
    /// Only the custom ID, Android, iOS and Google link records exist in this stub. The SDK class
    /// also holds records for other linked providers, such as Facebook and Steam, so those links
    /// cannot be shown through this type.
    /// </summary>
    public class UserAccountInfo
    {
        public string PlayFabId;
        public string Username;
        public DateTime Created;
        public UserTitleInfo TitleInfo;
        public UserPrivateAccountInfo PrivateInfo;
        public UserCustomIdInfo CustomIdInfo;
        public UserAndroidDeviceInfo AndroidDeviceInfo;
        public UserIosDeviceInfo IosDeviceInfo;
        public UserGoogleInfo GoogleInfo;
    }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public DateTime? PurchaseDate;
        public int? RemainingUses;
        public int? UsesIncrementedBy;
        public string Annotation;
        public string CatalogVersion;
        public string BundleParent;
        public string DisplayName;
        public string UnitCurrency;
        public uint UnitPrice;
        public Dictionary<string, string> CustomData;
    }

    /// <summary>
    /// This stub has no members, so it carries no recharge data. The SDK class holds the currency's
    /// recharge cap, the time of its next recharge and the seconds left until then.
    /// </summary>
    public class VirtualCurrencyRechargeTime
    {
    }

    public class CharacterResult
    {
        public string CharacterId;
        public string CharacterName;
        public string CharacterType;
    }

    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
        public uint Version;
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class PlayerProfileModel
    {
        public string PlayerId;
        public string DisplayName;
        public string TitleId;
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public string DisplayName;
        public int StatValue;
        public int Position;
        public PlayerProfileModel Profile;
    }

    public class FriendInfo
    {
        public string FriendPlayFabId;
        public string Username;
        public string TitleDisplayName;
        public List<string> Tags;
        public PlayerProfileModel Profile;
    }

    public class CatalogItemConsumableInfo
    {
        public uint? UsageCount;
    }

    public class CatalogItemContainerInfo
    {
        public string KeyItemId;
        public List<string> ItemContents;
        public List<string> ResultTableContents;
        public Dictionary<string, uint> VirtualCurrencyContents;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public string CustomData;
        public CatalogItemConsumableInfo Consumable;
        public CatalogItemContainerInfo Container;
        public CatalogItemBundleInfo Bundle;
        public bool IsStackable;
    }

    public class StoreItem
    {
        public string ItemId;
        public Dictionary<string, uint> VirtualCurrencyPrices;
    }

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetUserInventory;
        public bool GetUserVirtualCurrency;
        public bool GetUserData;
        public List<string> UserDataKeys;
        public bool GetUserReadOnlyData;
        public List<string> UserReadOnlyDataKeys;
        public bool GetCharacterInventories;
        public bool GetCharacterList;
        public bool GetTitleData;
        public List<string> TitleDataKeys;
        public bool GetPlayerStatistics;
        public List<string> PlayerStatisticNames;
        public bool GetPlayerProfile;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
        public Dictionary<string, VirtualCurrencyRechargeTime> UserVirtualCurrencyRechargeTimes;
        public Dictionary<string, UserDataRecord> UserData;
        public uint UserDataVersion;
        public Dictionary<string, UserDataRecord> UserReadOnlyData;
        public uint UserReadOnlyDataVersion;
        public List<CharacterResult> CharacterList;
        public Dictionary<string, string> TitleData;
        public List<StatisticValue> PlayerStatistics;
        public PlayerProfileModel PlayerProfile;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public string SessionTicket;
        public bool NewlyCreated;
        public DateTime? LastLoginTime;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class LoginWithPlayFabRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string Username;
        public string Password;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithEmailAddressRequest : PlayFabRequestCommon
    {
        public string Email;
        public string Password;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string AndroidDeviceId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithIOSDeviceIDRequest : PlayFabRequestCommon
    {
        public string DeviceId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class RegisterPlayFabUserRequest : PlayFabRequestCommon
    {
        public string Username;
        public string Email;
        public string Password;
        public string DisplayName;
        public bool? RequireBothUsernameAndEmail;
    }

    public class RegisterPlayFabUserResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public string SessionTicket;
        public string Username;
    }

    public class AddUsernamePasswordRequest : PlayFabRequestCommon { public string Username; public string Email; public string Password; }
    public class AddUsernamePasswordResult : PlayFabResultCommon { public string Username; }

    public class SendAccountRecoveryEmailRequest : PlayFabRequestCommon { public string Email; public string TitleId; }
    public class SendAccountRecoveryEmailResult : PlayFabResultCommon { }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon { public string DisplayName; }

    public class GetAccountInfoRequest : PlayFabRequestCommon { public string PlayFabId; public string Username; public string Email; public string TitleDisplayName; }
    public class GetAccountInfoResult : PlayFabResultCommon { public UserAccountInfo AccountInfo; }

    public class LinkCustomIDRequest : PlayFabRequestCommon { public string CustomId; public bool? ForceLink; }
    public class LinkCustomIDResult : PlayFabResultCommon { }
    public class UnlinkCustomIDRequest : PlayFabRequestCommon { public string CustomId; }
    public class UnlinkCustomIDResult : PlayFabResultCommon { }
    public class LinkAndroidDeviceIDRequest : PlayFabRequestCommon { public string AndroidDeviceId; public bool? ForceLink; }
    public class LinkAndroidDeviceIDResult : PlayFabResultCommon { }
    public class UnlinkAndroidDeviceIDRequest : PlayFabRequestCommon { public string AndroidDeviceId; }
    public class UnlinkAndroidDeviceIDResult : PlayFabResultCommon { }
    public class LinkIOSDeviceIDRequest : PlayFabRequestCommon { public string DeviceId; public bool? ForceLink; }
    public class LinkIOSDeviceIDResult : PlayFabResultCommon { }
    public class UnlinkIOSDeviceIDRequest : PlayFabRequestCommon { public string DeviceId; }
    public class UnlinkIOSDeviceIDResult : PlayFabResultCommon { }
    public class LinkGoogleAccountRequest : PlayFabRequestCommon { public string ServerAuthCode; public bool? ForceLink; }
    public class LinkGoogleAccountResult : PlayFabResultCommon { }
    public class UnlinkGoogleAccountRequest : PlayFabRequestCommon { }
    public class UnlinkGoogleAccountResult : PlayFabResultCommon { }

    public class GetPlayerCombinedInfoRequest : PlayFabRequestCommon { public string PlayFabId; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class GetPlayerCombinedInfoResult : PlayFabResultCommon { public string PlayFabId; public GetPlayerCombinedInfoResultPayload InfoResultPayload; }

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
        public List<string> KeysToRemove;
        public UserDataPermission? Permission;
    }
    public class UpdateUserDataResult : PlayFabResultCommon { public uint DataVersion; }

    public class GetUserDataRequest : PlayFabRequestCommon { public List<string> Keys; public string PlayFabId; }
    public class GetUserDataResult : PlayFabResultCommon { public Dictionary<string, UserDataRecord> Data; public uint DataVersion; }

    public class GetTitleDataRequest : PlayFabRequestCommon { public List<string> Keys; }
    public class GetTitleDataResult : PlayFabResultCommon { public Dictionary<string, string> Data; }

    public class GetUserInventoryRequest : PlayFabRequestCommon { }
    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
        public Dictionary<string, VirtualCurrencyRechargeTime> VirtualCurrencyRechargeTimes;
    }

    public class AddUserVirtualCurrencyRequest : PlayFabRequestCommon { public string VirtualCurrency; public int Amount; }
    public class SubtractUserVirtualCurrencyRequest : PlayFabRequestCommon { public string VirtualCurrency; public int Amount; }
    public class ModifyUserVirtualCurrencyResult : PlayFabResultCommon { public string PlayFabId; public string VirtualCurrency; public int BalanceChange; public int Balance; }

    public class GetCatalogItemsRequest : PlayFabRequestCommon { }
    public class GetCatalogItemsResult : PlayFabResultCommon { public List<CatalogItem> Catalog; }

    public class GetStoreItemsRequest : PlayFabRequestCommon { public string CatalogVersion; public string StoreId; }
    public class GetStoreItemsResult : PlayFabResultCommon { public List<StoreItem> Store; public string StoreId; public string CatalogVersion; }

    public class PurchaseItemRequest : PlayFabRequestCommon
    {
        public string ItemId;
        public int Price;
        public string VirtualCurrency;
        public string CatalogVersion;
        public string StoreId;
    }
    public class PurchaseItemResult : PlayFabResultCommon { public List<ItemInstance> Items; }

    public class UnlockContainerItemRequest : PlayFabRequestCommon { public string ContainerItemId; public string CatalogVersion; }
    public class UnlockContainerInstanceRequest : PlayFabRequestCommon { public string ContainerItemInstanceId; }
    public class UnlockContainerItemResult : PlayFabResultCommon
    {
        public List<ItemInstance> GrantedItems;
        public string UnlockedItemInstanceId;
        public string UnlockedWithItemInstanceId;
        public Dictionary<string, uint> VirtualCurrency;
    }

    public class ConsumeItemRequest : PlayFabRequestCommon { public string ItemInstanceId; public int ConsumeCount; }
    public class ConsumeItemResult : PlayFabResultCommon { public string ItemInstanceId; public int RemainingUses; }

    public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult : PlayFabResultCommon { }
    public class GetPlayerStatisticsRequest : PlayFabRequestCommon { public List<string> StatisticNames; }
    public class GetPlayerStatisticsResult : PlayFabResultCommon { public List<StatisticValue> Statistics; }

    public class GetLeaderboardRequest : PlayFabRequestCommon { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    public class GetLeaderboardResult : PlayFabResultCommon { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetLeaderboardAroundPlayerRequest : PlayFabRequestCommon { public string StatisticName; public string PlayFabId; public int? MaxResultsCount; }
    public class GetLeaderboardAroundPlayerResult : PlayFabResultCommon { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetFriendLeaderboardRequest : PlayFabRequestCommon { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }

    public class AddFriendRequest : PlayFabRequestCommon { public string FriendPlayFabId; public string FriendUsername; public string FriendEmail; public string FriendTitleDisplayName; }
    public class AddFriendResult : PlayFabResultCommon { public bool Created; }
    public class RemoveFriendRequest : PlayFabRequestCommon { public string FriendPlayFabId; }
    public class RemoveFriendResult : PlayFabResultCommon { }
    public class GetFriendsListRequest : PlayFabRequestCommon { }
    public class GetFriendsListResult : PlayFabResultCommon { public List<FriendInfo> Friends; }
    public class SetFriendTagsRequest : PlayFabRequestCommon { public string FriendPlayFabId; public List<string> Tags; }
    public class SetFriendTagsResult : PlayFabResultCommon { }

    public class ListUsersCharactersRequest : PlayFabRequestCommon { public string PlayFabId; }
    public class ListUsersCharactersResult : PlayFabResultCommon { public List<CharacterResult> Characters; }
    public class GetCharacterDataRequest : PlayFabRequestCommon { public string PlayFabId; public string CharacterId; public List<string> Keys; }
    public class GetCharacterDataResult : PlayFabResultCommon { public string CharacterId; public Dictionary<string, UserDataRecord> Data; }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
    }

    public class ScriptExecutionError { public string Error; public string Message; public string StackTrace; }
    public class LogStatement { public string Level; public string Message; }

    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public string FunctionName;
        public int Revision;
        public object FunctionResult;
        public List<LogStatement> Logs;
        public double ExecutionTimeSeconds;
        public ScriptExecutionError Error;
    }

    public class WriteClientPlayerEventRequest : PlayFabRequestCommon { public string EventName; public Dictionary<string, object> Body; }
    public class WriteEventResponse : PlayFabResultCommon { public string EventId; }
    public class LogEventRequest : PlayFabRequestCommon { public string EventName; public Dictionary<string, object> Body; }
    public class LogEventResult : PlayFabResultCommon { }

    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon { public string ReceiptJson; public string Signature; }
    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon { }
}

namespace PlayFab.ServerModels
{
    /// <summary>
    /// Only USD is defined in this stub. The SDK enum lists many currency codes, so any other code
    /// cannot be parsed or assigned here.
    /// </summary>
    public enum Currency { USD }

    /// <summary>
    /// The stub keeps only the item identity, class and use count. The SDK class also carries the
    /// owner's PlayFab ID, the grant outcome, catalog version, custom data and more, so code that
    /// reads those fields has nothing to read here.
    /// </summary>
    public class GrantedItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public int? RemainingUses;
    }
}
