using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.InputSystem.UI;
using TMPro;
using System.Collections;

/// <summary>
/// Shows the finished level's stats and handles the menu, continue and replay choices, with
/// confirmation panels for those actions.
/// </summary>
public class ResultScreen : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI timeText;
    [SerializeField]
    TextMeshProUGUI gemText;
    [SerializeField]
    TextMeshProUGUI deathText;

    [SerializeField]
    GameObject fadeObject;
    [SerializeField]
    float sceneFadeDuration;
    GameObject currentDestructiveAction;
    [SerializeField]
    GameObject destructiveActionMenu;
    [SerializeField]
    GameObject destructiveActionReplay; 
    [SerializeField]
    GameObject destructiveActionCOntinue;
    [SerializeField]
    EventSystem eventSystem;
    [SerializeField]
    InputSystemUIInputModule inputModule;
    [SerializeField]
    GameObject menuButton;
    GameObject lastButton;

    void Start()
    {
        /// if final level disable menu button
        if (StoredValues.levelNumber == StoredValues.totalLevels)
        {
            // On the final level only Continue remains, which leads to the cutscene; hiding also
            // relinks navigation around the removed button.
            HideMenuButton();
        }

        /// load stats
        if (StoredValues.timeHours < 1)
        {
            // Under an hour minutes are not padded, e.g. 3 min 5 s shows "3:05".
            timeText.text = StoredValues.timeMinutes.ToString() + ":" + StoredValues.timeSeconds.ToString().PadLeft(2, '0');
        }
        else
        {
            // E.g. 1 h 2 min 5 s shows "1:02:05".
            timeText.text = StoredValues.timeHours.ToString() + ":" + StoredValues.timeMinutes.ToString().PadLeft(2, '0') + ":" + StoredValues.timeSeconds.ToString().PadLeft(2, '0');
        }

        gemText.text = StoredValues.gems.ToString() + "/" + StoredValues.levelGems.ToString();
        deathText.text = "x" + StoredValues.deaths.ToString();
    }

    IEnumerator FadeToNextScene(string sceneName)
    {
        fadeObject.SetActive(true);
        fadeObject.GetComponent<Fade>().ToggleFade(false, sceneFadeDuration);

        // The extra 0.1 s lets the fade finish before the scene is replaced.
        yield return new WaitForSeconds(sceneFadeDuration + 0.1f);
        SceneManager.LoadScene(sceneName);
    }

    /// toggles the panel passed into switchdestructiveactions
    public void ToggleDestructiveAction(bool enable)
    {
        // SwitchDestructiveAction must have been called first, or this is null.
        currentDestructiveAction.SetActive(enable);

        if (enable)
        {
            // Focus starts on "No" so the confirm defaults to cancelling; needs the
            // Panel/Buttons/Button_No hierarchy.
            eventSystem.SetSelectedGameObject(currentDestructiveAction.transform.Find("Panel").Find("Buttons").Find("Button_No").gameObject);
        }
        else
        {
            // Returns focus to the button recorded by SetLastButton.
            eventSystem.SetSelectedGameObject(lastButton);
        }
    }

    public void SwitchDestructiveAction(GameObject destrictiveAction)
    {
        currentDestructiveAction = destrictiveAction;
    }

    void DisableButtonInput()
    {
        inputModule.enabled = false;
    }

    /// called when back to menu button pressed
    /// uses coroutine to fade to mainmenu scene
    public void ReturnToMainMenu()
    {
        // Runs before the reset and the level increment, so it sees the level just finished.
        StoredValues.GenerateLevelStatsFile();
        StoredValues.ResetRelativeValues();
        // The menu path also advances and saves progress, the same as Continue.
        StoredValues.levelNumber++;
        StoredValues.SaveData();
        StartCoroutine(FadeToNextScene("MainMenu"));
        // Blocks further presses while the fade runs.
        DisableButtonInput();
    }

    /// called when continue button pressed
    /// uses coroutine to fade to mapscreen scene
    /// if end of game (last level beaten)
    /// fades to cutscene scene instead
    /// sets level number to the game beaten value
    public void ContinueToNextLevel()
    {
        StoredValues.GenerateLevelStatsFile();
        StoredValues.ResetRelativeValues();
        StoredValues.levelNumber++;
        StoredValues.SaveData();
        // levelNumber is already incremented, so exceeding the total means the last level was
        // beaten.
        if (StoredValues.levelNumber > StoredValues.totalLevels)
        {
            StartCoroutine(FadeToNextScene("Cutscene"));
            // The first save stored totalLevels + 1; this overwrites it, and the scene name was
            // already passed to the coroutine.
            StoredValues.levelNumber = StoredValues.GameBeatenValue;
            StoredValues.SaveData();
        }
        else
        {
            StartCoroutine(FadeToNextScene("MapScreen"));
        }
        DisableButtonInput();
    }

    /// called when replay button pressed
    /// uses coroutine to fade to current level scene
    public void ReplayLastLevel()
    {
        // Replay writes no stats and keeps levelNumber, e.g. prefix + "3" reloads level 3.
        StoredValues.ResetRelativeValues();
        StartCoroutine(FadeToNextScene(StoredValues.levelNamePrefix + StoredValues.levelNumber.ToString()));
        DisableButtonInput();
    }

    // sets the last button before a destructive panael is active
    public void SetLastButton(GameObject button)
    {
        lastButton = button;
    }

    // deactivate menu button
    // rearrange navigation to skip removed button
    public void HideMenuButton()
    {
        menuButton.SetActive(false);
        // Both selectOnLeft and selectOnRight must be assigned on the menu button, or these
        // lookups fail.
        GameObject leftButton = menuButton.GetComponent<Button>().navigation.selectOnLeft.gameObject;
        GameObject rightButton = menuButton.GetComponent<Button>().navigation.selectOnRight.gameObject;

        // changing one of the buttons on the left and right of removed button to skip
        Navigation navLB = leftButton.GetComponent<Button>().navigation;
        // Navigation is a struct, so it is copied, edited and assigned back; editing in place
        // would be lost.
        navLB.selectOnRight = rightButton.GetComponent<Button>();
        leftButton.GetComponent<Button>().navigation = navLB;

        // changing one of the buttons on the left and right of removed button to skip
        Navigation navRB = rightButton.GetComponent<Button>().navigation;
        navRB.selectOnLeft = leftButton.GetComponent<Button>();
        rightButton.GetComponent<Button>().navigation = navRB;

    }
}
