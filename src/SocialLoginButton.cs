/*
 * A sign-in/sign-out toggle button that shows the local user's avatar. Start saves the Image's
 * starting sprite as the default, shows the current login state, and fires onPostLogin or
 * notLoggedIn. A click signs out or signs in through SocialManager. After a successful sign-in it
 * fetches the server score and passes it to CFG.Stats.SetHighscore.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LORRITRO.CFG;

[RequireComponent(typeof(Button))]
public class SocialLoginButton : MonoBehaviour {

    public Image avatarImg;
    public Text loginTxt;
    Sprite defaultAvatar;
    public UnityEvent onPostLogin;
    public UnityEvent notLoggedIn;

    // Use this for initialization
    void Start() {
        // This must be read before UpdateLoginStatus changes the sprite, because it is what a
        // signed-out state goes back to.
        defaultAvatar = avatarImg.sprite;
        UpdateLoginStatus(SocialManager.IsLoggedIn);
        Button button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
        if (SocialManager.IsLoggedIn) {
            onPostLogin?.Invoke();
        }
        else {
            notLoggedIn?.Invoke();
        }
    }

    /// <summary>
    /// The avatar shows the default sprite unless a user is signed in and a local user exists. The
    /// button text is "Sign out" while signed in and "Sign in" otherwise.
    /// </summary>
    void UpdateLoginStatus(bool status) {
        if(avatarImg != null) {
            if( status) {
                if(SocialManager.platform.LocalUser != null) {
                    if(SocialManager.platform.LocalUser.Picture == null) {
                        // The fetched picture is cached on LocalUser.Picture, so later refreshes
                        // use the else branch and skip the fetch.
                        SocialManager.platform.FetchPicture(SocialManager.platform.LocalUser.ID, (Texture tex) => {
                            // This cast throws if the fetched texture is not a Texture2D.
                            Texture2D t = (Texture2D)tex;
                            SocialManager.platform.LocalUser.Picture = t;
                            // The zero pivot anchors the sprite at its bottom-left corner.
                            avatarImg.sprite = Sprite.Create(t, new Rect(0, 0, tex.width, tex.height), Vector3.zero);
                        });
                    }
                    else {
                        Texture2D t = SocialManager.platform.LocalUser.Picture;
                        avatarImg.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector3.zero);
                    }
                }
                else {
                    avatarImg.sprite = defaultAvatar;
                }
            }
            else {
                avatarImg.sprite = defaultAvatar;
            }
        }
        if(loginTxt != null) {
            loginTxt.text = (status) ? "Sign out" : "Sign in";
        }
    }

    void OnClick() {
        if (SocialManager.IsLoggedIn) {
            // Sign-out reports its result straight to UpdateLoginStatus.
            SocialManager.SignOut(UpdateLoginStatus);
        }
        else {
            SocialManager.SignIn(false, (bool status) => {
                UpdateLoginStatus(status);
                if (status) {
                    // onPostLogin fires only after a successful sign-in, the same as in Start when
                    // already signed in.
                    onPostLogin?.Invoke();
                    Highscores.inst.FetchUserScore((Score score) => {
                        // The server score raises the local MaxFloor; a lower one leaves it.
                        CFG.Stats.SetHighscore(score.score);
                    });
                }
            });
        }
    }
}
