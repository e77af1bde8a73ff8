// Stand-in for the PlayFab SDK core: PlayFabError, PlayFabErrorCode, PlayFabSettings, PlayFab.Internal.PlayFabHttp, PlayFab.Json (JsonWrapper over Newtonsoft.Json, JsonObject, JsonArray).
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlayFab
{
    /// <summary>
    /// The SDK's enum holds many more codes; this stub lists only some.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Unknown = 1,
        Success = 0,
        InvalidParams = 1000,
        AccountNotFound = 1001,
        InvalidUsernameOrPassword = 1003,
        InvalidEmailAddress = 1005,
        EmailAddressNotAvailable = 1006,
        InvalidUsername = 1007,
        InvalidPassword = 1008,
        UsernameNotAvailable = 1009,
        AccountAlreadyLinked = 1011,
        AccountNotLinked = 1014,
        InvalidContainerItem = 1017,
        ContainerNotOwned = 1018,
        KeyNotOwned = 1019,
        InvalidItemIdInTable = 1020,
        InvalidReceipt = 1021,
        ReceiptAlreadyUsed = 1022,
        InsufficientFunds = 1059,
        ItemNotFound = 1047,
        StoreNotFound = 1053,
        ServiceUnavailable = 1123,
        NotAuthenticated = 1074,
        UserNotFound = 1079,
        UsersAlreadyFriends = 1183,
        LinkedIdentifierAlreadyClaimed = 1184,
        NameNotAvailable = 1058,
        InvalidEmailOrPassword = 1142,
        WrongPrice = 1081,
        ProfaneDisplayName = 1126,
        AccountDeleted = 1133,
        InvalidMarketplace = 1182,
        CharacterNotFound = 1051,
    }

    public class PlayFabError
    {
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
        public object CustomData;

        public override string ToString()
        {
            return GenerateErrorReport();
        }

        public string GenerateErrorReport()
        {
            var sb = new StringBuilder(ErrorMessage ?? Error.ToString());
            if (ErrorDetails != null)
                foreach (var pair in ErrorDetails)
                    foreach (var msg in pair.Value)
                        sb.Append("\n").Append(pair.Key).Append(": ").Append(msg);
            return sb.ToString();
        }
    }

    public static class PlayFabSettings
    {
        public static string TitleId = "FFC0";
    }
}

namespace PlayFab.Internal
{
    public static class PlayFabHttp
    {
        public static void SetAuthKey(string authKey)
        {
            PlayFabStandIn.SetSessionTicket(authKey);
        }
    }
}

namespace PlayFab.Json
{
    public class JsonObject : Dictionary<string, object>
    {
    }

    public class JsonArray : List<object>
    {
    }

    /// <summary>
    /// This stub serializes with Newtonsoft.Json, whereas the SDK's JsonWrapper defaults to its
    /// bundled SimpleJson, so field handling and failures may differ.
    /// </summary>
    public static class JsonWrapper
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        public static string SerializeObject(object obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static JToken Parse(string json)
        {
            using (var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }

        public static object ToPlain(JToken token)
        {
            if (token == null) return null;
            switch (token.Type)
            {
                case JTokenType.Object:
                    var o = new JsonObject();
                    foreach (var p in (JObject)token) o[p.Key] = ToPlain(p.Value);
                    return o;
                case JTokenType.Array:
                    var a = new JsonArray();
                    foreach (var t in (JArray)token) a.Add(ToPlain(t));
                    return a;
                case JTokenType.Integer: return token.Value<long>();
                case JTokenType.Float: return token.Value<double>();
                case JTokenType.Boolean: return token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined: return null;
                default: return token.ToString();
            }
        }
    }
}
