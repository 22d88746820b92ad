/*
 * A share page that swaps its avatar and sign-in label with the login state and routes every child
 * button through OnModalButtonClicked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GOSocialPage : ModalPage
{
    Texture defaultAvatar;
    public RawImage avatarImg;
    public Text loginBtnText;

    void Start()
    {
        // The inspector texture is kept so it can be shown again on sign-out.
        defaultAvatar = avatarImg.texture;
        MyWindow.title.text = "Share";
        MyWindow.OKButton.GetComponentInChildren<Text>().text = "RETURN";

        var buttons = GetComponentsInChildren<Button>();
        foreach (var b in buttons)
        {
            var button = b;
            // The per-iteration local gives each listener its own button reference.
            b.onClick.AddListener(() => OnModalButtonClicked(button));
        }

    }

    void OnAuthChanged(bool loggedIn)
    {
        // The avatar comes from the social platform's user when logged in, otherwise the stored
        // default. The label follows Unity's Social local user.
        avatarImg.texture = SocialManager.platform.IsLoggedIn ? SocialManager.platform.LocalUser.Picture : defaultAvatar;
        loginBtnText.text = Social.localUser.authenticated ? "Sign Out" : "Sign In";
    }

    void SignIn()
    {
    }

    public override void OnModalButtonClicked(Button button)
    {

        switch (button.name)
        {
            case "HomeButton":
                {
                    SceneManager.LoadScene(0);
                }
                break;
            case "OKButton":
                {
                    // In build index 1 the OK button does nothing here; elsewhere it closes the
                    // window.
                    if (SceneManager.GetActiveScene().buildIndex == 1)
                    {
                    }
                    else
                    {
                        MyWindow.Hide();
                    }
                }
                break;
        }
    }
}
