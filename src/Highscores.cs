/*
 * Client for an HTTP leaderboard server, plus Facebook lookups of friends, pictures and names.
 * Public calls build a form or URL and go through WebPost or WebGet to StartWebRequest, which runs
 * the WebRequest coroutine on a temporary GameObject. Responses are parsed with JsonUtility and
 * written into the shared Scores list, which each fetch replaces. Facebook pictures and names are
 * cached per user ID. OnEnable publishes the asset as inst, which the static SendScore and
 * GameSaveData use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Networking;


[Serializable]
public class GetScoresResult 
{
	/// <summary>
	/// Mirrors the server's JSON for JsonUtility; FetchScores treats error -1 as success.
	/// </summary>
	public string error_message;
	public int error;
	public Score[] scores;
}


[CreateAssetMenu(fileName = "Highscores", menuName = "LorriTro/Highscores", order = 0)]
public class Highscores : ScriptableObject {

	public static Highscores inst { get; private set; }


	private static string SERVER_URI = "http://scores.example:8080";

	private void OnEnable()
	{
		inst = this;
	}

	public void SetFriends(string friendIDs)
	{
		_friends_list = friendIDs;
	}

	public string GetFriends()
	{
		return _friends_list;
	}

	public void SetUserID(string userID)
	{
		_userID = userID;
	}

	public string GetUserID()
	{
		return _userID;
	}

	[SerializeField]
	List<Score> Scores = new List<Score>();

	/// <summary>
	/// Caches filled by FetchFacebookInfo. An entry is stored even when the Graph call failed, so a
	/// failed lookup is not repeated.
	/// </summary>
	Dictionary<string, Texture2D> userImages = new Dictionary<string, Texture2D>();
	Dictionary<string, string> userNames = new Dictionary<string, string>();

	[SerializeField]
	string _userID;
	[SerializeField]
	int _score;

	[SerializeField]
	string _friends_list;


	public Score[] GetScores()
	{
		return Scores.ToArray();
	}

	public void ClearScores()
	{
		Scores.Clear();
	}

	[ContextMenu("Post Score")]
	void TestPostScore(){
		PostScore (_userID, _score);
	}

	[ContextMenu("Fetch Scores")]
	void TestFetchScores()
	{
		FetchScores (() => { });
	}

	[ContextMenu("Fetch Facebook Info")]
	void TestFetchFacebookInfo()
	{
		FetchScores (() => {

			foreach (var item in Scores) {

				FetchFacebookInfo (item.user_id, item, () => { });
			}

		});
	}

	[ContextMenu("Fetch Friend Scores")]
	void TestFetchfriendsScore()
	{
		FetchScores(_userID + "," + _friends_list ,() => { });
	}

	[ContextMenu("Delete Score")]
	void DeleteUserScore()
	{
		DeleteScore (_userID);
	}


	void SortScores()
	{
		Scores.Sort ((Score a, Score b) => {
			// Ascending, so the lowest score comes first.
			return a.score.CompareTo (b.score);
		});
	}

	#region HTTP Request

	/// <summary>
	/// Posts the score to the server
	/// </summary>
	/// <param name="userID">User ID</param>
	/// <param name="score">Score</param>
	public void PostScore(string userID, int score)
	{
		string req = "/saveScore/";

		WWWForm form = new WWWForm ();

		form.AddField ("gameid", "LORRITRO");
		form.AddField ("companionid", string.Empty);
		form.AddField ("userid", userID);
		form.AddField ("score", score);

		WebPost (SERVER_URI + req, form, (string text) => {
			SendScoreResult scoreResult = JsonUtility.FromJson<SendScoreResult> (text);
			Debug.Log("Post score: " + scoreResult.success);
		});
	}

	public void DeleteScore(string userID)
	{
		string path = "/scores/delete";
		WWWForm form = new WWWForm ();
		form.AddField ("userid", userID);

		WebPost (SERVER_URI + path, form, (string text) => {
			SendScoreResult scoreResult = JsonUtility.FromJson<SendScoreResult> (text);
			Debug.Log("Delete score: " + scoreResult.success);
		});
	}

	/// <summary>
	/// Fetchs the scores
	/// </summary>
	public void FetchScores(Action callback)
	{
		// Cleared before the request goes out, so Scores stays empty until the response arrives.
		Scores.Clear ();

		string req = "/scores/";

		WebGet (SERVER_URI + req, (string text) => {
			GetScoresResult callBackResult = JsonUtility.FromJson<GetScoresResult>(text);

			// A response that does not parse returns without running the callback. The callback
			// also never runs when the request itself fails, because StartWebRequest drops null
			// text.
			if(callBackResult == null)
			{
				Debug.LogError("Could not fetch scores from server!");
				return;
			}
			// The server reports success as -1. Any other value stops here; the callback still
			// runs, with the scores left empty.
			if(callBackResult.error != -1)
			{
				Debug.LogError(callBackResult.error);
				if(callback != null)
					callback();
				return;
			}
			Scores.AddRange(callBackResult.scores);

			if(callback != null)
				callback();
		});
	}

	/// <summary>
	/// Fetches the friend scores.
	/// </summary>
	public void FetchFriendScores(Action callback)
	{
		var curPlat = SocialManager.platform as FBPlatform;
		// Only a Facebook login with the user_friends permission refreshes the friend list;
		// otherwise the list set from the save or by an earlier call is reused.
		if(SocialManager.IsLoggedIn && curPlat != null && curPlat.perms.ContainsKey("user_friends"))
		{
			_userID = SocialManager.platform.LocalUser.ID;
			FB.API("me/friends",
				HttpMethod.GET, (r) =>
				{       
					// The Graph response "data" is a list of objects, each with an "id". Every
					// call rebuilds _friends_list from those IDs.
					List<object> list = (List<object>)r.ResultDictionary["data"];
					_friends_list = string.Empty;

					foreach(Dictionary<string, object> friend in list)
					{
						_friends_list += (string)friend["id"] + ",";
					}
					// Both branches put the user's ID first, and FetchScores(string, Action)
					// prepends _userID again.
					FetchScores(_userID + "," + _friends_list, () => {
						if(callback != null)
							callback();});
				});
		}
		else
		{
			FetchScores(_userID + "," + _friends_list, () => {
				if(callback != null)
					callback();});
		}
	}


	/// <summary>
	/// Gets the friend scores.
	/// </summary>
	public void FetchScores(string user_ids, Action callback)
	{
		// Only one trailing comma is removed. With _userID "u" and friends "a,b,", user_ids
		// "u,a,b," becomes "u,a,b", and the posted friend_ids is "u,u,a,b".
		if(user_ids.EndsWith(","))
		{
			user_ids = user_ids.Substring (0, user_ids.Length-1);
		}

		string req = "/friends_scores/0/10/";
		WWWForm postData = new WWWForm ();
		postData.AddField("friend_ids", _userID + "," + user_ids);

		WebPost (SERVER_URI + req, postData, (string text) => {

			var callBackResult = JsonUtility.FromJson<GetScoresResult>(text);

			Scores.Clear ();
			// An error response has no scores array; the list is left empty.
			if(callBackResult.scores != null)
				Scores.AddRange(callBackResult.scores);

			if(callback != null)
				callback();

		});

	}

	/// <summary>
	/// Fetches the facebook info.
	/// </summary>
	public void FetchFacebookInfo(string userID, Score score, Action callback)
	{
		// The image and name lookups run independently, so the callback can run twice, once for
		// each. It runs only once when the name is not cached and Facebook is logged out.
		if(userImages.ContainsKey(userID))
		{
			score.image = userImages [userID];

			if (callback != null)
				callback ();
		}
		else 
		{
			FB.API (userID + "/picture?width=128&height=128", 
				HttpMethod.GET, (r) => {

					if (r.Error == null) {
						score.image = r.Texture;
					}

					// On error score.image keeps whatever it held before, and that value is
					// cached.
					userImages.Add (userID, score.image);

					if (callback != null)
						callback ();
				});
		}

		if (userNames.ContainsKey (userID)) {
			score.name = userNames [userID];

			if (callback != null)
				callback ();
		}
		else if(FB.IsLoggedIn)
		{
			//Get the name and save it for later
			FB.API (userID + string.Empty, 
				HttpMethod.GET, (r) => {  
					Debug.Log (r.RawResult);
					if (r.Error == null) {
						score.name = (string)r.ResultDictionary ["name"];
					} 
					userNames.Add (userID, score.name);

					if (callback != null)
						callback ();
				});
		}
	}

	public void FetchUserScore(Action<Score> scorecallback)
	{
		if (!SocialManager.IsLoggedIn)
			return;
        // Sets _userID before FetchFriendScores so the friend request is built around the
        // logged-in user.
        string uid = SocialManager.platform.LocalUser.ID;
		_userID = uid;
		FetchFriendScores (() => {

			foreach(Score s in Scores)
			{
                // Invoked once for each matching entry, so the callback may run several times or
                // not at all.
                if (s.user_id == uid)
					scorecallback.Invoke (s);
			}

		});
	}

	/// <summary>
	/// Posts the web request to the server
	/// </summary>
	/// <param name="uri">URI.</param>
	/// <param name="postData">Post data.</param>
	/// <param name="callback">Callback.</param>
	void WebPost(string uri, WWWForm postData, Action<string> callback)
	{
		var webRequest = UnityWebRequest.Post (uri,postData);

		StartWebRequest(webRequest, callback);
	}

	void WebGet(string uri, Action<string> callback)
	{
		var webRequest = UnityWebRequest.Get (uri);

		StartWebRequest(webRequest, callback);
	}

	void StartWebRequest(UnityWebRequest webRequest, Action<string> callback)
	{
		// A ScriptableObject cannot run coroutines, so a temporary GameObject hosts it. The object
		// is destroyed inside the callback, which gets null text when the request fails.
		var tmp = new GameObject("webRequest", new Type[]{typeof(DummyBehaviour)});

		tmp.GetComponent<DummyBehaviour> ().StartCoroutine (WebRequest(webRequest, (string text) => { if (text != null) callback(text); GameObject.DestroyImmediate(tmp, true); }));
	}

	/// <summary>
	/// Reports failure by passing null to the callback; a successful response passes the raw body
	/// text.
	/// </summary>
	IEnumerator WebRequest(UnityWebRequest www, Action<string> callback)
	{
		yield return www.SendWebRequest ();

		if (www.isNetworkError || www.isHttpError) {
			Debug.Log ("Webrequest error! " + www.error);
			if(callback != null)
				callback(null);
		} else {
			if(callback != null)
				callback(www.downloadHandler.text);
		}

	}

	#endregion

	#region Static

	public static void SendScore(int newScore)
	{
		// The ID fill-in checks SocialManager.platform.IsLoggedIn but posting checks
		// SocialManager.IsLoggedIn, and the posted ID is always read from the local user rather
		// than from _userID.
		if (inst._userID == string.Empty && SocialManager.platform.IsLoggedIn) {
			inst.SetUserID (SocialManager.platform.LocalUser.ID);
		}

		if (SocialManager.IsLoggedIn) {
			inst.PostScore (SocialManager.platform.LocalUser.ID, newScore);
		}
	}

	#endregion
}

#region Helpers


/// <summary>
/// Empty component whose only role here is to host the coroutines started by StartWebRequest.
/// </summary>
public class DummyBehaviour : MonoBehaviour { }

#endregion
