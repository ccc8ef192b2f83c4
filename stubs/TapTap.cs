// Stand-in for the TapTap sign-in SDK (TapTap.Bootstrap, TapTap.Common, LeanCloud.Storage) and its
// anti-addiction kit (Plugins.AntiAddictionUIKit): a local sign-in with no network. LoginWithTapTap signs in
// a local user that stays signed in (kept under the data folder) until Logout; the anti-addiction check
// answers that the signed-in account passed (code 500).
using System;
using System.IO;
using System.Threading.Tasks;

namespace TapTap.Common
{
    public enum RegionType { CN, IO }

    public class TapException : Exception
    {
        public int code;
        public string message;

        public TapException(int code, string message) : base(message)
        {
            this.code = code;
            this.message = message;
        }
    }

    public class TapConfig
    {
        public string clientId;
        public string clientToken;
        public string serverUrl;
        public RegionType regionType;

        public class Builder
        {
            private readonly TapConfig config = new TapConfig();
            public Builder ClientID(string id) { config.clientId = id; return this; }
            public Builder ClientToken(string token) { config.clientToken = token; return this; }
            public Builder ServerURL(string url) { config.serverUrl = url; return this; }
            public Builder RegionType(RegionType type) { config.regionType = type; return this; }
            public TapConfig ConfigBuilder() => config;
        }
    }
}

namespace LeanCloud.Storage
{
    using System.Collections.Generic;

    public class LCUser
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();
        public string ObjectId { get; internal set; }
        public object this[string key] { get => data.TryGetValue(key, out var v) ? v : null; set => data[key] = value; }
        public override string ToString() => $"{ObjectId} {this["nickname"]}";
    }
}

namespace TapTap.Bootstrap
{
    using LeanCloud.Storage;
    using TapTap.Common;

    public static class TapBootstrap
    {
        internal static TapConfig config;

        public static void Init(TapConfig tapConfig)
        {
            config = tapConfig;
        }
    }

    public class TDSUser : LCUser
    {
        private static string SessionFile => Path.Combine(UnityEngine.Application.persistentDataPath, "tds_session");

        public static Task<TDSUser> GetCurrent()
        {
            if (TapBootstrap.config == null || !File.Exists(SessionFile)) return Task.FromResult<TDSUser>(null);
            return Task.FromResult(Local(File.ReadAllText(SessionFile)));
        }

        public static Task<TDSUser> LoginWithTapTap()
        {
            if (TapBootstrap.config == null) throw new TapException(80000, "TapBootstrap is not initialized");
            // Each sign-in makes a new random id, so signing in again after Logout gives a
            // different user, where the SDK would return the same account.
            string id = Guid.NewGuid().ToString("N");
            File.WriteAllText(SessionFile, id);
            return Task.FromResult(Local(id));
        }

        public static Task Logout()
        {
            File.Delete(SessionFile);
            return Task.CompletedTask;
        }

        private static TDSUser Local(string id)
        {
            var user = new TDSUser { ObjectId = id };
            // The nickname is built from the first six characters of the local id and the avatar
            // is an empty string, whereas the SDK takes both from the TapTap account profile.
            user["nickname"] = "玩家" + id.Substring(0, 6);
            user["avatar"] = "";
            return user;
        }
    }
}

namespace Plugins.AntiAddictionUIKit
{
    public class MsgExtraParams
    {
        public string description;
    }

    public class AntiAddictionCallbackData
    {
        public int code;
        public MsgExtraParams extras;
    }

    public static class AntiAddictionUIKit
    {
        private static Action<AntiAddictionCallbackData> callback;
        private static string currentUserId;

        public static bool InGame { get; private set; }

        /// <summary>
        /// Only onCallback is kept. The limit flags and onException are never used, so this stub
        /// applies no play-time or payment limits.
        /// </summary>
        public static void Init(string clientId, bool useTimeLimit, bool usePaymentLimit, bool showSwitchAccount,
            Action<AntiAddictionCallbackData> onCallback, Action<string> onException)
        {
            callback = onCallback;
        }

        public static void Startup(bool useTapLogin, string userId)
        {
            currentUserId = userId;
            callback?.Invoke(new AntiAddictionCallbackData { code = 500, extras = new MsgExtraParams { description = "已通过实名认证" } });
        }

        public static void EnterGame() { InGame = currentUserId != null; }
        public static void LeaveGame() { InGame = false; }

        public static void Logout()
        {
            currentUserId = null;
            InGame = false;
        }
    }
}
