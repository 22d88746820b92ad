/*
 * Exercises sign-in, leaderboards, sharing and friend-score requests end to end against a local
 * score server. Tests drive the game through its own screens, debug menu items and the Highscores
 * and SocialManager APIs. Every test calls StartAsAnn first, then checks UI texts, the captured
 * log or Highscores state. Some tests switch the platform to iOS or point the scores host
 * somewhere else; Dispose puts both back.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Facebook.Unity;
using LORRITRO.CFG;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Sign-in, leaderboard and share against the score-server stand-in started here on a
/// free port, as Ann (1001) with the Facebook friends Bob (1002) and Cy (1003).
/// </summary>
public class SocialTests : GameTest
{
    const string ScoresHost = "scores.example:8080";
    /// <summary>
    /// Started with port 0, so the port in use is only known afterwards and is read back through
    /// server.Port.
    /// </summary>
    readonly ScoreServer.Server server = ScoreServer.Server.Start(0);

    public SocialTests()
    {
        // xUnit builds a new instance for each test, so each test gets its own server and host
        // mapping.
        UnityWebRequest.hostMap[ScoresHost] = "127.0.0.1:" + server.Port;
    }

    public override void Dispose()
    {
        // Stops this test's server and drops the mapping before the base teardown runs, and resets
        // the platform so an iOS test does not carry over.
        server.Stop();
        UnityWebRequest.hostMap.Remove(ScoresHost);
        Application.platform = RuntimePlatform.LinuxPlayer;
        base.Dispose();
    }

    void StartAsAnn()
    {
        // The account is assigned after Start and before any sign-in, so later SocialManager and
        // FB calls see user 1001 with friends 1002 and 1003.
        Start();
        FB.account = FBAccount.Parse("1001|Ann|1002:Bob,1003:Cy|public_profile,user_friends");
        Do("frames 30");
    }

    static GameObject Find(string name) => Commands.Find(name);

    static string Text(string name) => Find(name).GetComponent<Text>().text;

    /// <summary>
    /// Ids are sorted so the assertions do not depend on the order the server returns scores in.
    /// </summary>
    static string[] Users() => Highscores.inst.GetScores().Select(s => s.user_id).OrderBy(u => u).ToArray();

    [Fact]
    public void SignInShowsTheUserAndTakesTheServerScore()
    {
        StartAsAnn();
        // Seeds the server with 7 for user 1001 before sign-in; the MaxFloor check shows sign-in
        // copies the server score into the local record.
        Highscores.inst.PostScore("1001", 7);
        Do("tap SocialButton", "frames 2", "tap LoginButton", "wait 1");

        Assert.Equal("Sign out", Text("LoginButton/Text"));
        Assert.Equal("Signed in", Text("SocialStatus"));
        Assert.NotEqual("Avatar", Find("LoginButton/Avatar").GetComponent<Image>().sprite.name);
        Assert.Equal("Ann", SocialManager.platform.LocalUser.Name);
        Assert.Equal(7, CFG.Stats.MaxFloor);

        // Tapping the same button again signs out and brings back the default Avatar sprite.
        Do("tap LoginButton", "wait 1");
        Assert.Equal("Sign in", Text("LoginButton/Text"));
        Assert.Equal("Not signed in", Text("SocialStatus"));
        Assert.Equal("Avatar", Find("LoginButton/Avatar").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void SignInKeepsAHigherLocalRecord()
    {
        StartAsAnn();
        // A local record of 9 beats the server's 7, so sign-in must leave MaxFloor at 9.
        CFG.Stats.MaxFloor = 9;
        Highscores.inst.PostScore("1001", 7);
        Do("tap SocialButton", "frames 2", "tap LoginButton", "wait 1");
        Assert.Equal(9, CFG.Stats.MaxFloor);
    }

    [Fact]
    public void OnIosGameCenterSignsInAtStartAndCannotSignOut()
    {
        // Set before StartAsAnn, so the platform chosen at startup is the GameCenter one asserted
        // below.
        Application.platform = RuntimePlatform.IPhonePlayer;
        StartAsAnn();
        Do("tap SocialButton", "wait 1");
        Assert.IsType<GCPlatform>(SocialManager.platform);
        Assert.Equal("Signed in", Text("SocialStatus"));

        // Sign-out on GameCenter only logs an error: the button text flips to Sign in, but the
        // status stays Signed in.
        Do("tap LoginButton", "wait 1");
        Assert.Contains("Error: Cannot logout of GameCenter?!", Log);
        Assert.Equal("Sign in", Text("LoginButton/Text"));
        Assert.Equal("Signed in", Text("SocialStatus"));
    }

    [Fact]
    public void OnIosSignInCallsBackAndScoresAreSentAndListed()
    {
        Application.platform = RuntimePlatform.IPhonePlayer;
        StartAsAnn();
        bool? signedIn = null;
        // The callback has already run by the time SignIn returns, so signedIn is set on the next
        // line.
        SocialManager.SignIn(false, s => signedIn = s);
        Assert.True(signedIn);

        Highscores.SendScore(4);
        PopupManager.inst.ShowSharePage();
        Do("frames 2", "tap SCORES", "frames 2");
        Assert.DoesNotContain("Exception", Log);
        Assert.Equal("4", Find("HighscoresPage(Clone)").GetComponentInChildren<ScoreCard>().scoreText.text);
    }

    [Fact]
    public void ScoresArePostedFetchedDeletedListedAndBecomeGhosts()
    {
        StartAsAnn();
        Highscores.inst.PostScore("1002", 5);
        Highscores.inst.PostScore("1003", 55);
        // 1004 is not a friend of 1001, so it shows up in the full fetch and as a ghost but gets
        // no card.
        Highscores.inst.PostScore("1004", 9);
        Do("frames 2", "tap SCORES", "frames 2", "tap LoginButton", "frames 2");

        // The login button's onPostLogin loads the friends' scores: cards for Bob and Cy, best on
        // top, none for 1004.
        Assert.False(Find("HighscoresPage(Clone)").transform.Find("BottomPanel/defaultPanel").gameObject.activeSelf);
        var cards = Find("HighscoresPage(Clone)").GetComponentsInChildren<ScoreCard>();
        Assert.Equal(new[] { "Cy 55", "Bob 5" }, cards.Select(c => c.nameText.text + " " + c.scoreText.text));
        Assert.Equal(1.28f, cards[1].avatarImg.sprite.bounds.size.x, 3);

        // 1001 now posts 3. Fetch Scores lists it with the others, and Delete Score then removes
        // only 1001's entry.
        Highscores.SendScore(3);
        Do("frames 2", "menu Highscores|Fetch Scores", "frames 2");
        Assert.Equal(new[] { "1001", "1002", "1003", "1004" }, Users());
        Do("menu Highscores|Delete Score", "frames 2", "menu Highscores|Fetch Scores", "frames 2");
        Assert.Equal(new[] { "1002", "1003", "1004" }, Users());

        // In scene 2 each remaining score becomes a ghost; 1002's score of 5 puts it five descent
        // heights down.
        Do("scene 2", "frames 2");
        var ghosts = Object.FindObjectsOfType<PlayerGhost>().OrderBy(g => g.label.text).ToArray();
        Assert.Equal(new[] { "1002", "1003", "1004" }, ghosts.Select(g => g.label.text));
        Assert.Equal(-5 * GameManager.inst.descentHeight, ghosts[0].transform.position.y);
    }

    [Fact]
    public void SharePageTogglesThePopupAndSharesTheScoreLink()
    {
        StartAsAnn();
        SocialManager.SignIn(false, null);
        GameManager.Score = 12;
        PopupManager.inst.ShowSharePage();
        Do("frames 2");
        Assert.Equal("NEW BEST SCORE!", Text("Header{}"));
        Assert.Equal("Turn the share popup off", Text("Toggle{}"));

        // The toggle writes SHARE_SCORE_POPUP in the save data and changes its own label.
        Do("tap ToggleButton");
        Assert.False(GameSaveData.inst.SHARE_SCORE_POPUP);
        Assert.Equal("Turn the share popup on", Text("Toggle{}"));

        Do("tap ShareButton");
        Assert.Contains("?score=12&title=Score 12&desc=Checkout my score of 12 on ", FB.shares.Last().contentURL.ToString());
        Assert.Equal("Posted to your wall!", Text("PostStatus"));
    }

    [Fact]
    public void FriendIdsAreTrimmedAndJoinedToTheUser()
    {
        StartAsAnn();
        Highscores.inst.SetUserID("1001");
        bool called = false;
        Highscores.inst.FetchScores("1002,1003,", () => called = true);
        Do("frames 2");
        // The user id comes first, the trailing comma of "1002,1003," adds no empty id, and the
        // commas are url-encoded as %2c in the logged request.
        Assert.Contains("friend_ids=1001%2c1002%2c1003\n", Log.Replace("\r", ""));
        Assert.True(called);
    }

    [Fact]
    public void FriendIdsAreNotAddedAgainOnEachFetch()
    {
        StartAsAnn();
        SocialManager.SignIn(false, null);
        // Fetching twice must send identical friend_ids and leave the friend list as it was, with
        // nothing appended.
        Highscores.inst.FetchFriendScores(null);
        Do("frames 2");
        Highscores.inst.FetchFriendScores(null);
        Do("frames 2");
        Assert.Equal("1002,1003,", Highscores.inst.GetFriends());
        var requests = Log.Split('\n').Where(l => l.Contains("friend_ids=")).ToArray();
        Assert.Equal(requests[0], requests[1]);
    }

    [Fact]
    public void AFailedFacebookScoresRequestCallsBackWithNoScores()
    {
        StartAsAnn();
        LBScore[] scores = null;
        // The callback runs before FetchScores returns and receives an empty array rather than
        // null.
        SocialManager.platform.FetchScores(SocialManager.leaderboardID, s => scores = s);
        Assert.Empty(scores);
    }

    [Fact]
    public void AnErrorResultCallsBackWithNoScores()
    {
        StartAsAnn();
        // A server that answers every request with an error result.
        var busy = new TcpListener(IPAddress.Loopback, 0);
        busy.Start();
        UnityWebRequest.hostMap[ScoresHost] = "127.0.0.1:" + ((IPEndPoint)busy.LocalEndpoint).Port;
        busy.AcceptTcpClientAsync().ContinueWith(t =>
        {
            using (var stream = t.Result.GetStream())
            {
                var request = new StreamReader(stream);
                // Reads the request headers up to the blank line before writing the reply.
                while (!string.IsNullOrEmpty(request.ReadLine()))
                {
                }
                // Content-Length 11 matches the 11 bytes of {"error":3}; Connection: close ends
                // the exchange after this one reply.
                stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 11\r\nConnection: close\r\n\r\n{\"error\":3}"));
            }
        });
        bool called = false;
        Highscores.inst.FetchScores(() => called = true);
        Do("frames 2");
        // Dispose later removes the host mapping that points at this listener.
        busy.Stop();
        // The error code is logged, the callback still fires, and the score list stays empty.
        Assert.Contains("Error: 3", Log);
        Assert.True(called);
        Assert.Empty(Highscores.inst.GetScores());
    }

    [Fact]
    public void NotLoggedInUserSendsNothing()
    {
        StartAsAnn();
        bool called = false;
        // Without SignIn, neither the send nor the user-score fetch reaches the server, and the
        // fetch callback never fires.
        Highscores.SendScore(5);
        Highscores.inst.FetchUserScore(s => called = true);
        Do("frames 2");
        Assert.DoesNotContain("ScoreServer:", Log);
        Assert.False(called);
    }

    [Fact]
    public void FacebookInfoIsCachedPerUser()
    {
        StartAsAnn();
        SocialManager.SignIn(false, null);
        Score bob = new Score { user_id = "1002" }, bobAgain = new Score { user_id = "1002" }, cy = new Score { user_id = "1003" };
        // Both requests for 1002 hit one cache entry: the second keeps the name Bob although the
        // account now says Robert, and it reuses the same image object. 1003 gets its own entry.
        Highscores.inst.FetchFacebookInfo("1002", bob, null);
        FB.account.friends["1002"] = "Robert";
        Highscores.inst.FetchFacebookInfo("1002", bobAgain, null);
        Highscores.inst.FetchFacebookInfo("1003", cy, null);

        Assert.Equal("Bob", bobAgain.name);
        Assert.Same(bob.image, bobAgain.image);
        Assert.Equal("Cy", cy.name);
        Assert.NotSame(bob.image, cy.image);
    }
}
