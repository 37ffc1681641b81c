using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Edits made in the panel are applied live and collected in relativeOptionsData. They are saved
/// only through CloseOptionsAndApply(true). Cancelling re-applies StoredValues.currentOptions.
/// </summary>
public class OptionsPanel : MonoBehaviour
{
    //To determine whether you can select a resolution only when in fullscreen...
    [SerializeField]
    bool fullScreenResolutions;

    //Checkbox for fullscreen
    [SerializeField]
    Checkbox fullScreenCheckbox;

    //Button to navigate left and right for resolutions
    [SerializeField]
    Button leftResButton, rightResButton;

    //Buttons to navigate FROM
    [SerializeField]
    Button backButton, defaultButton;

    //Fill Image for the music slider
    [SerializeField]
    Image musicFill;

    //Script for tick slider for music
    [SerializeField]
    TickSlider musicSlider;

    //Fill Image for the sfx slider
    [SerializeField]
    Image sfxFill;

    //Script for tick slider for SFX
    [SerializeField]
    TickSlider sfxSlider;

    //Script for resolution switcher
    [SerializeField]
    Switcher resolutionSwitcher;

    GameObject lastButton;

    //Holds the destructive action
    [SerializeField]
    GameObject destructiveAction;

    //Holds the optionsButton
    [SerializeField]
    GameObject optionsButton;

    [SerializeField]
    private EventSystem eventSystem;

    /// <summary>
    /// Start replaces this through ApplyCurrentOptions.
    /// </summary>
    private OptionsData relativeOptionsData = new OptionsData(0);

    /// <summary>
    /// Each time the panel opens, the checkbox is set from the real screen mode. The Animator must
    /// have "Normal" and "NormalUnchecked" states.
    /// </summary>
    void OnEnable()
    {
        if (Screen.fullScreen)
        {
            fullScreenCheckbox.SetIsChecked(true);
            fullScreenCheckbox.GetComponent<Animator>().Play("Normal");
        }
        else
        {
            fullScreenCheckbox.SetIsChecked(false);
            fullScreenCheckbox.GetComponent<Animator>().Play("NormalUnchecked");
        }
    }

    void Start()
    {
        //Make sure the resolution buttons are correct
        ToggleResolutionButtons();
        ApplyCurrentOptions();
    }


    //If you canNOT select a resolution when not in fullscreen...
    public void ToggleResolutionButtons()
    {
        // When fullScreenResolutions is set, the buttons and navigation stay as they are.
        if (fullScreenResolutions)
        { 
            return;
        }

        // The resolution arrows are usable only while the fullscreen checkbox is unchecked.
        leftResButton.interactable = !fullScreenCheckbox.GetIsChecked();
        rightResButton.interactable = !fullScreenCheckbox.GetIsChecked();

        //In the case you can't press the left or right button, this lets you navigate straight from the fullscreen checkbox down...
        Button checkboxButton = fullScreenCheckbox.GetComponent<Button>();

        // Navigation skips the disabled arrows. Up from Back and Default goes to the checkbox, and
        // down from the checkbox goes to Back. When the arrows are enabled, the links go back
        // through them.
        if (leftResButton.interactable == false)
        {
            Navigation newBackButtonNav = backButton.navigation;
            newBackButtonNav.selectOnUp = checkboxButton;
            backButton.navigation = newBackButtonNav;

            Navigation newDefaultButtonNav = defaultButton.navigation;
            newDefaultButtonNav.selectOnUp = checkboxButton;
            defaultButton.navigation = newDefaultButtonNav;

            Navigation newCheckboxNav = checkboxButton.navigation;
            newCheckboxNav.selectOnDown = backButton;
            checkboxButton.navigation = newCheckboxNav;
        }
        else
        {
            Navigation newBackButtonNav = backButton.navigation;
            newBackButtonNav.selectOnUp = leftResButton;
            backButton.navigation = newBackButtonNav;

            Navigation newDefaultButtonNav = defaultButton.navigation;
            newDefaultButtonNav.selectOnUp = rightResButton;
            defaultButton.navigation = newDefaultButtonNav;

            Navigation newCheckboxNav = checkboxButton.navigation;
            newCheckboxNav.selectOnDown = leftResButton;
            checkboxButton.navigation = newCheckboxNav;
        }
    }

    //Change music volume
    public void ChangeMusicVolume()
    {
        // The 0.001 floor keeps Log10 finite. An empty slider gives log10(0.001)*20 = -60 dB, full
        // gives 0 dB, and 0.5 gives about -6 dB.
        float fill = Mathf.Clamp(musicFill.fillAmount, 0.001f, 1.0f);
        AudioManager.Instance.mixer.SetFloat("Music", Mathf.Log10(fill) * 20);
        // Stored as a whole number from 0 to 10. A fill of 0.5 is stored as 5, and the clamped
        // 0.001 rounds to 0.
        relativeOptionsData.musicVolume = Mathf.RoundToInt(fill * 10);
    }

    //Change sfx volume
    public void ChangeSFXVolume()
    {
        float fill = Mathf.Clamp(sfxFill.fillAmount, 0.001f, 1.0f);
        AudioManager.Instance.mixer.SetFloat("SFX", Mathf.Log10(fill) * 20);
        // SFX_Looping is kept equal to SFX, because PauseMenu reads SFX to restore SFX_Looping
        // after a pause.
        AudioManager.Instance.mixer.SetFloat("SFX_Looping", Mathf.Log10(fill) * 20);
        relativeOptionsData.sfxVolume = Mathf.RoundToInt(fill * 10);
    }

    //Toggles whether the game is on full screen or not...
    public void ChangeFullscreen()
    {
        Screen.fullScreen = fullScreenCheckbox.GetIsChecked();
        relativeOptionsData.fullscreen = fullScreenCheckbox.GetIsChecked();
    }

    //Changes the resolution if we're in full screen mode...
    public void ChangeResolution()
    {
        //((1920, 1080), (3840, 2160), (1280, 720), (1920, 1200), (1280, 800)
        int newWidth = 1920;
        int newHeight = 1080;
        int index = resolutionSwitcher.GetIndex();
        // The cases must follow the order of the switcher's entries. An unknown index falls back
        // to 1920x1080, but the raw index is still stored.
        switch (index)
        {
            case 0:
                newWidth = 1920;
                newHeight = 1080;
                break;
            case 1:
                newWidth = 3840;
                newHeight = 2160;
                break;
            case 2:
                newWidth = 1280;
                newHeight = 720;
                break;
            case 3:
                newWidth = 1920;
                newHeight = 1200;
                break;
            case 4:
                newWidth = 1280;
                newHeight = 800;
                break;
            default:
                break;
        }
        // Keeps the current screen mode and changes only the size.
        Screen.SetResolution(newWidth, newHeight, Screen.fullScreen);
        relativeOptionsData.resolutionIndex = index;
        relativeOptionsData.resolutionWidth = newWidth;
        relativeOptionsData.resolutionHeight = newHeight;
    }

    //Restores the default options...
    public void RestoreDefaults()
    {
        musicSlider.SetValue(StoredValues.defaultOptions.musicVolume);
        sfxSlider.SetValue(StoredValues.defaultOptions.sfxVolume);

        // The stored 0–10 values are scaled back to 0–1 before conversion. A 5 gives about -6 dB.
        AudioManager.Instance.mixer.SetFloat("Music", Mathf.Log10(StoredValues.defaultOptions.musicVolume / 10f) * 20);
        AudioManager.Instance.mixer.SetFloat("SFX", Mathf.Log10(StoredValues.defaultOptions.sfxVolume / 10f) * 20);
        AudioManager.Instance.mixer.SetFloat("SFX_Looping", Mathf.Log10(StoredValues.defaultOptions.sfxVolume / 10f) * 20);

        fullScreenCheckbox.SetIsChecked(true);
        fullScreenCheckbox.GetComponent<Animator>().Play("Normal");

        Screen.fullScreen = StoredValues.defaultOptions.fullscreen;

        resolutionSwitcher.SetIndex(0);
        Screen.SetResolution(StoredValues.defaultOptions.resolutionWidth, StoredValues.defaultOptions.resolutionHeight, StoredValues.defaultOptions.fullscreen);

        // The defaults are only pending here. They differ from currentOptions until saved, so
        // closing still asks for confirmation.
        relativeOptionsData = StoredValues.defaultOptions;
    }

    public void SetLastButton(GameObject button)
    {
        lastButton = button;
    }

    public void ToggleDestructiveAction(bool flag)
    {
        destructiveAction.SetActive(flag);

        if (flag == true)
        {
            eventSystem.SetSelectedGameObject(destructiveAction.transform.Find("Panel").Find("Buttons").Find("Button_No").gameObject);
        }
        else
        {
            eventSystem.SetSelectedGameObject(lastButton);
        }
    }

    //If applyChanges is true, we'll apply the changes. Otherwise, it'll revert back to the current options...
    public void CloseOptionsAndApply(bool applyChanges)
    {
        // In both branches, ApplyCurrentOptions then re-applies StoredValues.currentOptions. On
        // cancel, that undoes the live volume, screen mode and resolution previews.
        if (applyChanges)
        {
            StoredValues.SaveOptionsData(relativeOptionsData);
        }
        else
        {
            //Set the relativeOptionsData accordingly...
            relativeOptionsData = StoredValues.currentOptions;
        }

        ApplyCurrentOptions();
        destructiveAction.SetActive(false);

        //Close the panel & set cursor over the button that triggered it
        MainMenu mainMenu = FindObjectOfType<MainMenu>();
        mainMenu.ToggleOptionsPanel(false);
        // ToggleOptionsPanel(false) has already selected lastButton. This line replaces that
        // selection with the options button.
        eventSystem.SetSelectedGameObject(optionsButton);
    }

    public void CloseOptionsPanel()
    {
        // With no pending changes, the panel closes without asking. Otherwise the confirmation
        // dialog opens.
        if (relativeOptionsData == StoredValues.currentOptions)
        {
            MainMenu mainMenu = FindObjectOfType<MainMenu>();
            mainMenu.ToggleOptionsPanel(false);
            //Toggle destructive action false, as no confirmation is shown if no changes were affected...
            destructiveAction.SetActive(false);

            //Close the panel & set cursor over the button that triggered it
            eventSystem.SetSelectedGameObject(optionsButton);
        }
        else
        {
            ToggleDestructiveAction(true);
        }
    }

    public void ApplyCurrentOptions()
    {
        //Set music options appropriately
        musicFill.fillAmount = StoredValues.currentOptions.musicVolume / 10f;
        musicSlider.SetValue(StoredValues.currentOptions.musicVolume);
        float fill = Mathf.Clamp(musicFill.fillAmount, 0.001f, 1.0f);
        AudioManager.Instance.mixer.SetFloat("Music", Mathf.Log10(fill) * 20);

        //Set sfx options appropriately
        sfxFill.fillAmount = StoredValues.currentOptions.sfxVolume / 10f;
        sfxSlider.SetValue(StoredValues.currentOptions.sfxVolume);
        fill = Mathf.Clamp(sfxFill.fillAmount, 0.001f, 1.0f);
        AudioManager.Instance.mixer.SetFloat("SFX", Mathf.Log10(fill) * 20);
        AudioManager.Instance.mixer.SetFloat("SFX_Looping", Mathf.Log10(fill) * 20);

        //Fullscreen...
        fullScreenCheckbox.SetIsChecked(StoredValues.currentOptions.fullscreen);
        fullScreenCheckbox.GetComponent<Animator>().Play(StoredValues.currentOptions.fullscreen ? "Normal" : "NormalUnchecked");
        Screen.fullScreen = StoredValues.currentOptions.fullscreen;

        //Resolution...
        resolutionSwitcher.SetIndex(StoredValues.currentOptions.resolutionIndex);
        Screen.SetResolution(StoredValues.currentOptions.resolutionWidth, StoredValues.currentOptions.resolutionHeight, StoredValues.currentOptions.fullscreen);

        relativeOptionsData = StoredValues.currentOptions;
    }
}
