using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeToWhite : MonoBehaviour
{
    // Setup classes
    public static FadeToWhite Instance { get; set; }

    public Canvas image;

    // Fade values
    private bool isInTransition, isShowing;
    private float transition, duration;

    void Awake()
    {
        Instance = this;
    }

    public void Start()
    {
        // Starts fully transparent so the overlay is invisible until a fade begins.
        transform.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        // Event hooks
        CustomEvent.AddListener("OnGameOver", OnGameOver);
    }

    // When the game is over fade to white
    void OnGameOver()
    {
        // A half-second fade to white when the run ends.
        Fade(true, .5f);
    }

    // Main fade method
    /// <param name="showing">Should the screen be showing or hiding</param>
    /// <param name="duration">How long the fade in/out should be</param>
    public void Fade(bool showing, float duration)
    {
        // Are they going to be fading to white or to the scene
        this.isShowing = showing;
        // Is it currently in a transition
        this.isInTransition = true;
        // How long does the transition last
        this.duration = duration;
        // Current state of transition
        this.transition = (isShowing) ? 0 : 1;
    }

    // Process to retry
    public IEnumerator Retry()
    {
        // Wait a little bit 
        yield return new WaitForSeconds(0.3f);
        Fade(false, 1.5f);
    }

    public void Update()
    {
        // Are we in a transition
        if (!isInTransition) return;
        // Change the transition state
        transition += (isShowing) ? Time.deltaTime * (1 / duration) : -Time.deltaTime * (1 / duration);
        // We are in the transition so update the colour
        transform.GetComponent<Image>().color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), transition);
    }
}
