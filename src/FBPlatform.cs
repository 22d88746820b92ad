/*
 * Implements the social interface over the Facebook Unity SDK, with every result delivered through
 * callbacks. Init initializes the SDK when needed and then activates the app; if a session already
 * exists, it loads the local user silently. SignIn requests read permissions and hands off to
 * GetUserInfo. GetUserInfo records the granted permissions, queries the profile and downloads the
 * picture on a coroutine before reporting success. FetchScores turns the app scores response into
 * LBScore entries and starts a separate picture request for each user.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

public class FBPlatform : ISocialImplementation {

    public LBUser LocalUser { get; set; }

    public LBScore LocalScore { get; set; }

    public bool IsLoggedIn {
        get { return FB.IsLoggedIn; }
    }

    int attempts;

    public void Init() {
        if(FB.IsInitialized) {
            ActivateApp();
        }
        else {
            // _InitCallback checks FB.IsInitialized again, because the SDK calls it even when
            // initialization fails.
            FB.Init(_InitCallback, _OnHideUnity);
        }

    }

    void ActivateApp() {
        FB.ActivateApp();
        if(FB.IsLoggedIn) {
            // A null callback means the profile loads into LocalUser with no one notified.
            GetUserInfo(null);
        }
    }

    private void _InitCallback() {
        if (FB.IsInitialized) {
            // Signal an app activation App Event
            ActivateApp();
        } else {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    private void _OnHideUnity(bool isGameShown) {
        if (!isGameShown) {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        } else {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    public void FetchScores(string boardID, Action<LBScore[]> callback) {
        FB.API("/app/scores", HttpMethod.GET, r => {
            Debug.Log(r.RawResult);
            if (r.Error == null) {
                // Assumes a successful response has a data list; a failed request calls back
                // with no scores.
                var entries = (IList<object>)r.ResultDictionary["data"];

                LBScore[] scores = new LBScore[entries.Count];
                for (int i = 0; i < scores.Length; i++) {
                    var entryDict = (IDictionary<string, object>)entries[i];
                    var uDict = (IDictionary<string, object>)entryDict["user"];
                    string userId, name;

                    Facebook.Unity.Utilities.TryGetValue(uDict, "id", out userId);
                    Facebook.Unity.Utilities.TryGetValue(uDict, "name", out name);
                    LBUser userInfo = new LBUser();
                    userInfo.ID = userId;
                    userInfo.Name = name;
                    // Each loop pass has its own userInfo, so each picture lands on the right
                    // user, but it arrives later: Picture may still be null when callback(scores)
                    // runs.
                    FB.API(userId + "/picture", HttpMethod.GET, picResult => { userInfo.Picture = picResult.Texture; });

                    // The unboxing cast expects the parsed score to be boxed as a long.
                    scores[i] = new LBScore() {
                        Score = (long)entryDict["score"],
                        UserInfo = userInfo
                    };
                    Debug.Log(scores[i].UserInfo.Name + " - " + scores[i].Score);
                }
                if (callback != null) callback(scores);
            }
            else if (callback != null) callback(new LBScore[0]);
        });
    }

    public void ReportScore(int score, string board, Action<bool> callback) {
        // skip
    }

    public void SignIn(bool silent, Action<bool> callback) {
        var permissions = new List<string>(){"public_profile", "user_friends"};
        FB.LogInWithReadPermissions(permissions, result => {
            Debug.Log(result.RawResult);
            if (result.Error != null) {
                Debug.LogError(result.Error);
                if (callback != null) callback(false);
            }
            else {
                // Success is reported only after GetUserInfo has loaded both the profile and the
                // picture; if FB.IsLoggedIn is false there, it returns without calling callback.
                GetUserInfo(callback);
            }
        });
    }

    void GetUserInfo(Action<bool> callback) {
      if(!FB.IsLoggedIn)
        return;

      // Fills perms from the current access token before the profile request.
      GetPerms();

      FB.API("/me?fields=id,name,picture", HttpMethod.GET, r => {
          if (r.Error != null) {
              if (callback != null) callback(false);
              return;
          }

          IDictionary<string, object> pictureDict;
          Facebook.Unity.Utilities.TryGetValue(r.ResultDictionary, "picture", out pictureDict);
          IDictionary<string, object> dataDict;
          // The picture URL sits at picture.data.url in the /me response.
          Facebook.Unity.Utilities.TryGetValue(pictureDict, "data", out dataDict);

          LocalUser = new LBUser() {
              ID = (string)r.ResultDictionary["id"],
              Name = (string)r.ResultDictionary["name"]
          };
          // This class is not a MonoBehaviour, so the download coroutine runs on
          // SocialManager.inst; callback(true) fires only once the texture is set.
          SocialManager.inst.StartCoroutine(LoadImage((string)dataDict["url"], tex => {
              LocalUser.Picture = (Texture2D)tex;
              if (callback != null) callback(true);
              Debug.Log("ProfileImage: Download complete");
          }));  
          Debug.Log(r.RawResult);
      });
    }
 
    public void FetchPicture(string userID, Action<Texture> callback) {
        // Requests a 128x128 picture and invokes callback unconditionally, so callback must be
        // non-null.
        FB.API(userID + "/picture?width=128&height=128", HttpMethod.GET, r => { callback(r.Texture); });
    }
    
    public void SignOut(Action<bool> callback) {
        FB.LogOut();
        // Reports false after logout, the same value GCPlatform's SignOut reports.
        if (callback != null) callback(false);
        attempts = 0;
    }

    /// <summary>
    /// The yield waits until the WWW request finishes before its texture is passed on.
    /// </summary>
    IEnumerator LoadImage(string url, Action<Texture> loadedImage) {
        var www = new WWW(url);
        yield return www;
        loadedImage(www.texture);
    }

    /// <summary>
    /// Keys are granted permission names set to true by GetPerms; nothing here sets false or
    /// removes a key.
    /// </summary>
    public Dictionary<string, bool> perms = new Dictionary<string, bool>();
    void GetPerms() {
      var token = AccessToken.CurrentAccessToken;
      string fullstr = string.Empty;
      foreach(string perm in token.Permissions)
      {
        fullstr += perm + "\n";
        perms[perm] = true;
      }
      Debug.Log(fullstr);
    }
}
