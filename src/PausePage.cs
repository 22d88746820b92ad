/*
 * Pause menu page that combines three sections: a tutorial selector, the same settings bindings as
 * the options page, and scene actions. SelectPos hides every tutorial entry and shows the one
 * named by a TutSelection value. The settings controls are loaded from a GameSaveData asset before
 * their handlers are attached. The home and retry actions load scenes by build index.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Audio;

public class PausePage : ModalPage {
    #region TutPage Vars 
    /// <summary>
    /// Declaration order sets each entry's index, so tutLabels, tutDescriptions and tutAnimations
    /// must list their items in this order.
    /// </summary>
    private enum TutSelection {
        move,
        fall,
        jump,
        shoot,
        collect,
        specials
    }
    [Header("Tutorial Page")]
    public Text[] tutLabels;

    public Text[] tutDescriptions;

    public GameObject[] tutAnimations;

    public GameObject selector;

    [SerializeField]
    private Color selectColor;

    [SerializeField]
    private Color unSelectColor;
    #endregion 

    #region Setting Vars
    [Header("Options Page")]
    public GameSaveData settings;
    public AudioMixer mixer;
    public Slider controlSensitivity;
    public Slider soundEffectVolume;
    public Slider musicVolume;
    public SwitchButton controlMode;
    #endregion

    #region Unity callbacks
    void Start()
    {
        if (controlSensitivity != null)
        {
            controlSensitivity.value = settings.INPUT_SENSITIVITY;
            controlSensitivity.onValueChanged.AddListener(SensitivitySliderChanged);
        }

        if (soundEffectVolume != null)
        {
            soundEffectVolume.value = settings.SFX_VOLUME;
            soundEffectVolume.onValueChanged.AddListener(soundEffectSliderChanged);
        }

        if (musicVolume != null)
        {
            musicVolume.value = settings.MUSIC_VOLUME;
            musicVolume.onValueChanged.AddListener(MusicSliderChanged);
        }

        if (controlMode != null){
            controlMode.value = settings.INPUT_MODE == ControlMode.Swipe;
            controlMode.onValueChanged.AddListener(ControlModeChanged);
        }

    }
    #endregion

    #region Settings Funcs
    public void ControlModeChanged()
    {
        settings.INPUT_MODE = (ControlMode)(controlMode.value ? 1 : 0);
    }

    public void MusicSliderChanged(float value)
    {
        settings.MUSIC_VOLUME = value;
        // A value of 0 gives -80 and 1 gives 0, e.g. 0.75 gives -20.
        mixer.SetFloat("MusicVolume", -80f + value * 80f);
    }

    public void soundEffectSliderChanged(float value)
    {
        settings.SFX_VOLUME = value;
        mixer.SetFloat("EffectsVolume", -80f + value * 80f);
        mixer.SetFloat("FirewallEfxVolume", -80f + value * 80f);
    }

    public void SensitivitySliderChanged(float value)
    {
        settings.INPUT_SENSITIVITY = value;
    }
    #endregion
    
    #region Tutorial Funcs
    public void SelectPos(string txt) {
        
        // The loop runs to tutLabels.Length, so the other two arrays need at least that many
        // entries.
        for (int i = 0; i < tutLabels.Length; i++)
        {
            tutLabels[i].color = unSelectColor;
            tutAnimations[i].SetActive(false);
            tutDescriptions[i].gameObject.SetActive(false);
        }

        // Enum.Parse is case-sensitive and throws for a name that is not in TutSelection. For
        // example "jump" gives index 2.
        int index = (int)System.Enum.Parse(typeof(TutSelection), txt);
        
        tutLabels[index].color = selectColor;
        tutAnimations[index].SetActive(true);
        tutDescriptions[index].gameObject.SetActive(true);
        // The selector sits 0.0825 world units right of the chosen label.
        selector.transform.position = tutLabels[index].transform.position + new Vector3(0.0825f, 0, 0);

    }
    #endregion

    #region Pause Funcs
    public void HomeButton(){
        // Build index 1 is loaded, whatever scene that is in the build list.
        SceneManager.LoadScene(1);
    }

    public void RetryButton() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        // Time.timeScale is not reset by a scene load, so it is set back to 1 for the restarted
        // level.
        Time.timeScale = 1f;
    }

    public void customizeControls()
    {
        var touchControls = FindObjectOfType<DragInputs>();
        if (touchControls == null) { return; }
        touchControls.enabled = true;
        Debug.Log("Drag controls!", touchControls);
    }
    #endregion
}
