/*
 * Settings page for a popup that binds optional sliders and a switch to fields of a GameSaveData
 * asset. Start shows the page title in the window, logs clicks on child buttons, and loads each
 * control from the saved value before it subscribes the matching handler. The handlers write
 * changes back to the settings. The volume handlers also set exposed AudioMixer parameters.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class OptionsPage : ModalPage
{
    public GameSaveData settings;
    public AudioMixer mixer;
    public Slider controlSensitivity;
    public Slider soundEffectVolume;
    public Slider musicVolume;
    public SwitchButton controlMode;

    void Start()
    {
        // MyWindow must already be set, which Awake in the base class normally does, and the
        // window needs a title Text.
        MyWindow.title.text = title;
        var buttons = GetComponentsInChildren<Button>();
        foreach (var button in buttons)
        {
            var cachedButton = button;
            button.onClick.AddListener(()=> OnButtonClick(cachedButton));
        }

        if(controlMode != null)
        {
            // The value is set before the listener is added, so loading the saved state does not
            // call the handler and write it straight back.
            controlMode.value = settings.INPUT_MODE == ControlMode.Swipe;
            controlMode.onValueChanged.AddListener(ControlModeChanged);
        }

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
    }

    public void ControlModeChanged()
    {
        // The switch maps true to ControlMode value 1 and false to value 0.
        settings.INPUT_MODE = (ControlMode)(controlMode.value ? 1 : 0);
    }

    public void MusicSliderChanged(float value)
    {
        settings.MUSIC_VOLUME = value;
        // Maps a value of 0 to -80, 1 to 0 and 0.5 to -40 on the mixer parameter.
        mixer.SetFloat("MusicVolume", -80f + value * 80f);
    }

    public void soundEffectSliderChanged(float value)
    {
        settings.SFX_VOLUME = value;
        // Both effect parameters receive the same level, e.g. 0.25 gives -60 for each.
        mixer.SetFloat("EffectsVolume", -80f + value * 80f);
        mixer.SetFloat("FirewallEfxVolume", -80f + value * 80f);
    }

    public void SensitivitySliderChanged(float value)
    {
        settings.INPUT_SENSITIVITY = value;
    }

    void OnButtonClick(Button button)
    {
        Debug.Log("Button Click: " + button.name, this);
    }

    public void customizeControls()
    {
        // Only the first DragInputs found is turned on; with none in the scene this does nothing.
        var touchControls = FindObjectOfType<DragInputs>();
        if (touchControls == null) { return; }
        touchControls.enabled = true;
        Debug.Log("Drag controls!", touchControls);
    }
}
