// Stand-in for the Facebook SDK's FB class: one local account (env FB_ACCOUNT) answers login, graph calls and shares; no network.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET
    }

    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    /// <summary>The local account: "id|name|friendId:Name,friendId:Name|perm1,perm2".</summary>
    public class FBAccount
    {
        public string id;
        public string name;
        public Dictionary<string, string> friends = new Dictionary<string, string>();
        public List<string> permissions = new List<string>();

        public static FBAccount Parse(string setting)
        {
            var parts = setting.Split('|');
            var account = new FBAccount { id = parts[0], name = parts[1] };
            foreach (var friend in parts[2].Split(',', StringSplitOptions.RemoveEmptyEntries))
                account.friends[friend.Split(':')[0]] = friend.Split(':')[1];
            account.permissions.AddRange(parts[3].Split(',', StringSplitOptions.RemoveEmptyEntries));
            return account;
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class FB
    {
        /// <summary>Stand-in hook: the account the SDK is signed in to.</summary>
        public static FBAccount account = FBAccount.Parse(
            Environment.GetEnvironmentVariable("FB_ACCOUNT") ?? "1001|Local Player||public_profile,user_friends");

        /// <summary>Stand-in hook: every link shared, in order.</summary>
        public static readonly List<(Uri contentURL, string title, string description, Uri photoURL)> shares =
            new List<(Uri, string, string, Uri)>();

        // A blank 1x1 PNG: the only picture the local account has.
        const string PictureURL = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>
        /// In this stub, onHideUnity is ignored and never called. The Facebook SDK calls it when
        /// its own content hides or shows the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("FB: app activated");
        }

        /// <summary>Grants the asked permissions that the account has.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // No login dialog appears, and the callback runs before this method returns. The
            // Facebook SDK asks the user first and answers later.
            var granted = permissions.Where(account.permissions.Contains).ToList();
            AccessToken.CurrentAccessToken = new AccessToken { Permissions = granted };
            callback(new Result(new Dictionary<string, object> {
                { "user_id", account.id },
                { "granted_permissions", granted.Cast<object>().ToList() },
                { "declined_permissions", permissions.Except(granted).Cast<object>().ToList() } }));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>Answers the graph paths the game asks from the account and its friends.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            // The method argument is ignored here, and every path is answered locally as a read.
            string path = query.Split('?')[0].Trim('/');
            string[] parts = path.Split('/');
            var args = System.Web.HttpUtility.ParseQueryString(query.Contains('?') ? query.Substring(query.IndexOf('?')) : string.Empty);
            string id = parts[0] == "me" ? account.id : parts[0];
            Result result;
            if (!IsLoggedIn)
                result = new Result("An active access token must be used to query information about the current user.");
            else if (path == "app/scores")
                // The game posts no scores to the graph, so the app has none.
                result = new Result(new Dictionary<string, object> { { "data", new List<object>() } });
            else if (id != account.id && !account.friends.ContainsKey(id))
                result = new Result("Unsupported get request. Object with ID '" + id + "' does not exist.");
            else if (parts.Length == 1)
                result = new Result(User(id, (args["fields"] ?? "id,name").Split(',')));
            else if (parts[1] == "friends")
                // Friends are listed only with the user_friends permission.
                result = new Result(new Dictionary<string, object> {
                    { "data", account.friends.Keys.Where(f => AccessToken.CurrentAccessToken.Permissions.Contains("user_friends"))
                        .Select(f => (object)User(f, new[] { "id", "name" })).ToList() } });
            else if (parts[1] == "picture")
                result = new Result(new Dictionary<string, object>(),
                    new Texture2D(int.Parse(args["width"] ?? "50"), int.Parse(args["height"] ?? "50")));
            else
                result = new Result("Unknown path components: /" + parts[1]);
            callback(result);
        }

        static Dictionary<string, object> User(string id, string[] fields)
        {
            var user = new Dictionary<string, object>();
            foreach (var field in fields)
            {
                if (field == "id")
                    user["id"] = id;
                else if (field == "name")
                    user["name"] = id == account.id ? account.name : account.friends[id];
                else if (field == "picture")
                    user["picture"] = new Dictionary<string, object> {
                        { "data", new Dictionary<string, object> { { "url", PictureURL } } } };
            }
            return user;
        }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            // Nothing is shown or posted. The link is only recorded, and the result always reports
            // it as posted, whereas the Facebook SDK opens a share dialog that the user may
            // cancel.
            shares.Add((contentURL, contentTitle, contentDescription, photoURL));
            Debug.Log("FB: shared " + contentURL);
            callback(new Result(new Dictionary<string, object> { { "posted", true }, { "id", account.id + "_" + shares.Count } }));
        }
    }
}
