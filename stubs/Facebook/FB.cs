// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity): FB, its delegates and
// results, AccessToken and HttpMethod, as src calls them. Sign-in gives the test account of
// stubs/Facebook/account.json; every answer arrives on the next engine frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public interface IAppRequestResult : IResult
    {
        IEnumerable<string> To { get; }
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId) { TokenString = tokenString; UserId = userId; }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; }

        public string UserId { get; }
    }

    /// <summary>One answer of the stand-in; it is every kind of result src reads.</summary>
    internal sealed class FacebookResult : ILoginResult, IGraphResult, IShareResult, IAppRequestResult
    {
        public IEnumerable<string> To { get; set; }
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public string PostId { get; set; }
    }

    /// <summary>The test account signed in with (stubs/Facebook/account.json).</summary>
    public class FacebookAccount
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Token { get; set; }
        public List<Dictionary<string, object>> Friends { get; set; } = new List<Dictionary<string, object>>();
    }

    /// <summary>Settings and records of the stand-in, for tests and the console.</summary>
    public static class FacebookSettings
    {
        static FacebookAccount account;

        public static string AccountFile =>
            Path.Combine(AppContext.BaseDirectory, "stubs", "Facebook", "account.json");

        /// <summary>The account sign-in gives; read from AccountFile when first needed.</summary>
        public static FacebookAccount Account
        {
            get
            {
                if (account == null)
                {
                    account = JsonSerializer.Deserialize<FacebookAccount>(File.ReadAllText(AccountFile),
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                }
                return account;
            }
        }

        /// <summary>Every link shared, in order.</summary>
        public static readonly List<SharedLink> Shares = new List<SharedLink>();
    }

    public sealed class SharedLink
    {
        public Uri PhotoUrl;
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            // onHideUnity and authResponse are ignored in this stub; the SDK calls onHideUnity
            // when its dialogs cover the game.
            Engine.Post(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp()
        {
            // Here this only checks that Init ran; the SDK also logs an app activation event.
            RequireInit();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            RequireInit();
            var granted = (permissions ?? Enumerable.Empty<string>()).ToList();
            // This stub always signs in the account from the file, with no dialog, error or
            // cancel; the permissions are only echoed back in RawResult.
            Engine.Post(() =>
            {
                var result = new FacebookResult();
                var account = FacebookSettings.Account;
                AccessToken.CurrentAccessToken = new AccessToken(account.Token, account.Id);
                IsLoggedIn = true;
                result.RawResult = JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    ["user_id"] = account.Id,
                    ["access_token"] = account.Token,
                    ["granted_permissions"] = granted,
                });
                callback?.Invoke(result);
            });
        }

        public static void LogOut()
        {
            IsLoggedIn = false;
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>Answers "me" (id and name); other paths answer an error.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // method and formData are ignored, and only "me" is answered.
            RequireInit();
            Engine.Post(() => callback?.Invoke(Graph(query)));
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            RequireInit();
            Engine.Post(() =>
            {
                var result = new FacebookResult();
                var postId = FacebookSettings.Account.Id + "_" + (FacebookSettings.Shares.Count + 1);
                FacebookSettings.Shares.Add(new SharedLink { PhotoUrl = photoURL });
                result.PostId = postId;
                result.RawResult = "{\"postId\":\"" + postId + "\"}";
                callback?.Invoke(result);
            });
        }

        /// <summary>
        /// The request dialog: sent to the ids given, else to the account's friends (the ones the
        /// person picks), less excludeIds, up to maxRecipients. Signed out, it answers an error.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            RequireInit();
            Engine.Post(() =>
            {
                // There is no dialog here and the result is never Cancelled; filters, data and
                // title are ignored.
                if (!IsLoggedIn)
                {
                    callback?.Invoke(GraphError("An active access token must be used to send app requests."));
                    return;
                }
                var ids = (to ?? FacebookSettings.Account.Friends.Select(f => f["id"].ToString()))
                    .Except(excludeIds ?? Enumerable.Empty<string>()).Take(maxRecipients ?? int.MaxValue).ToList();
                var result = new FacebookResult { To = ids };
                result.RawResult = JsonSerializer.Serialize(new Dictionary<string, object> { ["to"] = ids });
                callback?.Invoke(result);
            });
        }

        static void RequireInit()
        {
            if (!IsInitialized)
                throw new InvalidOperationException("Facebook object is not yet loaded.  Did you call FB.Init()?");
        }

        static FacebookResult Graph(string query)
        {
            if (!IsLoggedIn)
                return GraphError("An active access token must be used to query information about the current user.");
            var account = FacebookSettings.Account;
            if (query != "me")
                return GraphError("Unsupported get request: " + query);
            var body = new Dictionary<string, object> { ["id"] = account.Id, ["name"] = account.Name };
            return new FacebookResult { RawResult = JsonSerializer.Serialize(body) };
        }

        static FacebookResult GraphError(string message)
        {
            return new FacebookResult
            {
                Error = message,
                RawResult = JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    ["error"] = new Dictionary<string, object> { ["message"] = message, ["type"] = "OAuthException" },
                }),
            };
        }
    }
}
