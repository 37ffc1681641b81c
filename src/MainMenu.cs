using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

/// <summary>
/// Runs the main menu: which of Continue or Stats appears, the confirmation dialogs, the side
/// panels and the fade into the next scene. Closing a dialog or panel puts the selection back on
/// lastButton, so SetLastButton must be called before one is opened.
/// </summary>
public class MainMenu : MonoBehaviour
{
    [SerializeField]
    GameObject fadeObject;

    private GameObject currentDestructiveAction;
    [SerializeField]
    GameObject destructiveActionNewGame;
    [SerializeField]
    GameObject destructiveActionQuit;

    private GameObject lastButton;

    [SerializeField]
    EventSystem eventSystem;

    [SerializeField]
    InputSystemUIInputModule inputModule;

    [SerializeField]
    float sceneFadeDuration;

    [SerializeField]
    GameObject newGameButton, continueButton, statsButton, statsBackButton;

    [SerializeField]
    GameObject statsPanel, optionsPanel, creditsPanel;

    private void Awake()
    {
    }

    private void Start()
    {
        StoredValues.ResetRelativeValues();

        //If we have a save file and we're not on the second level or beyond the final level, then we're in progress on the game, and the "Continue" button should appear
        if (StoredValues.SaveDataExists() && StoredValues.levelNumber > 1 && StoredValues.levelNumber != StoredValues.GameBeatenValue)
        {
            continueButton.SetActive(true);

            // Puts Continue into the vertical navigation chain by reading its up and down
            // neighbours from its own Navigation and pointing them back at it. Both selectOnUp and
            // selectOnDown must be set in the inspector, or these reads throw.
            GameObject nextDown = continueButton.GetComponent<UnityEngine.UI.Button>().navigation.selectOnDown.gameObject;
            GameObject nextUp = continueButton.GetComponent<UnityEngine.UI.Button>().navigation.selectOnUp.gameObject;
            // Navigation is a struct, so it is copied, edited and assigned back. Editing the
            // property's return value would not change the button.
            Navigation n = nextDown.GetComponent<UnityEngine.UI.Button>().navigation;
            n.selectOnUp = continueButton.GetComponent<UnityEngine.UI.Button>();
            nextDown.GetComponent<UnityEngine.UI.Button>().navigation = n;

            Navigation m = nextUp.GetComponent<UnityEngine.UI.Button>().navigation;
            m.selectOnDown = continueButton.GetComponent<UnityEngine.UI.Button>();
            nextUp.GetComponent<UnityEngine.UI.Button>().navigation = m;

            // Keyboard and gamepad focus starts on Continue instead of the scene's default button.
            eventSystem.firstSelectedGameObject = continueButton;
        }

        //If we're on the final level, and it's been beaten, we don't want newGameButton.SetActive(true), we want to enable the statsButton
        if (!continueButton.activeSelf && StoredValues.levelNumber == StoredValues.GameBeatenValue)
        {
            statsButton.SetActive(true);

            GameObject nextDown = statsButton.GetComponent<UnityEngine.UI.Button>().navigation.selectOnDown.gameObject;
            GameObject nextUp = statsButton.GetComponent<UnityEngine.UI.Button>().navigation.selectOnUp.gameObject;
            Navigation n = nextDown.GetComponent<UnityEngine.UI.Button>().navigation;
            n.selectOnUp = statsButton.GetComponent<UnityEngine.UI.Button>();
            nextDown.GetComponent<UnityEngine.UI.Button>().navigation = n;

            Navigation m = nextUp.GetComponent<UnityEngine.UI.Button>().navigation;
            m.selectOnDown = statsButton.GetComponent<UnityEngine.UI.Button>();
            nextUp.GetComponent<UnityEngine.UI.Button>().navigation = m;
        }

        // Coming back from the totals screen keeps the track that is already playing. The flag is
        // cleared right after, so the next entry fades to the title track again.
        if (!AudioManager.Instance.wasInTotalsScreen)
        {
            //Fade to the Main Menu track
            AudioManager.Instance.ReplaceCurrentTrack("Title", true, 0.5f, null);
        }

        AudioManager.Instance.wasInTotalsScreen = false;
    }

    //Wrapper to wait for the fade to occur before loading the next scene asynchronously
    public void ChangeScene(string sceneName)
    {
        StartCoroutine(FadeToNextScene(sceneName));
    }

    IEnumerator FadeToNextScene(string sceneName)
    {
        fadeObject.SetActive(true);
        fadeObject.GetComponent<Fade>().ToggleFade(false, sceneFadeDuration, 0.0f);

        // The extra 0.1 s lets the fade finish before the load. This wait uses scaled time, so it
        // would never end while timeScale is 0.
        yield return new WaitForSeconds(sceneFadeDuration + 0.1f);

        //Load scene
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// SwitchDestructiveAction must have set currentDestructiveAction first. The dialog needs a
    /// Panel/Buttons/Button_No child, and focus lands on No so a stray confirm press cancels.
    /// </summary>
    public void ToggleDestructiveAction(bool enable)
    {
        currentDestructiveAction.SetActive(enable);

        if (enable == true)
        {
            eventSystem.SetSelectedGameObject(currentDestructiveAction.transform.Find("Panel").Find("Buttons").Find("Button_No").gameObject);
        }
        else
        {
            // If SetLastButton was never called, this clears the selection.
            eventSystem.SetSelectedGameObject(lastButton);
        }
    }

    //Sets the current destructive action context -- (leaving to main menu, quitting, starting new game, etc.)
    public void SwitchDestructiveAction(GameObject destrictiveAction)
    {
        currentDestructiveAction = destrictiveAction;
    }

    public void ToggleOptionsPanel(bool enable)
    {
        optionsPanel.SetActive(enable);

        if (enable == true)
        {
            eventSystem.SetSelectedGameObject(optionsPanel.transform.Find("Panel").Find("Buttons").Find("Button_Back").gameObject);
        }
        else
        {
            eventSystem.SetSelectedGameObject(lastButton);
        }
    }

    public void ToggleCreditsPanel(bool enable)
    {
        creditsPanel.SetActive(enable);

        if (enable == true)
        {
            eventSystem.SetSelectedGameObject(creditsPanel.transform.Find("Panel").Find("Buttons").Find("Button_Back").gameObject);
        }
        else
        {
            eventSystem.SetSelectedGameObject(lastButton);
        }
    }

    //OnClick() method to load the next level
    public void LoadLevel()
    {
        // Turning off UI input stops repeated presses from starting a second fade and load.
        DisableButtonInput();

        //Load save file
        StoredValues.LoadData();

        //Load the map screen
        StartCoroutine(FadeToNextScene("MapScreen"));
    }

    //Coroutine to quit the game
    IEnumerator Quit()
    {
        fadeObject.SetActive(true);
        fadeObject.GetComponent<Fade>().ToggleFade(false, sceneFadeDuration, 0.0f);

        // Realtime wait, so quitting still works if timeScale is 0.
        yield return new WaitForSecondsRealtime(sceneFadeDuration + 0.1f);

        Application.Quit();
    }

    //Starts the NEW game...
    public void StartNewGame()
    {
        DisableButtonInput();

        //Set the level to 1
        StoredValues.levelNumber = 1;

        //Save the game
        StoredValues.SaveData();

        //Start a new game...
        StartCoroutine(FadeToNextScene("MapScreen"));
    }
    public void QuitGame()
    {
        DisableButtonInput();

        StartCoroutine(Quit());
    }

    private void DisableButtonInput()
    {
        inputModule.enabled = false;
    }

    public void SetLastButton(GameObject button)
    {
        lastButton = button;
    }

    /// <summary>
    /// Uses the same in-progress test as the Continue check in Start. Keep the two in step, or New
    /// Game will overwrite a run without asking.
    /// </summary>
    public void NewGameButton()
    {
        //If we have a save file and we're not on the second level or beyond the final level, then we'll want to query whether the player has confirmed that they want to start a new game from below...
        if (StoredValues.SaveDataExists() && StoredValues.levelNumber > 1 && StoredValues.levelNumber != StoredValues.GameBeatenValue)
        {
            SetLastButton(newGameButton);
            SwitchDestructiveAction(destructiveActionNewGame);
            ToggleDestructiveAction(true);
        }
        else //Start a new game...
        {
            StartNewGame();
        }
    }


    public void ToggleStatsPanel(bool enablePanel)
    {
        statsPanel.SetActive(enablePanel);

        if (enablePanel == true)
        {
            eventSystem.SetSelectedGameObject(statsBackButton);
        }
        else //Return back to the stats button...
        {
            // Focus returns to the stats button rather than lastButton.
            eventSystem.SetSelectedGameObject(statsButton);
        }
    }
}
