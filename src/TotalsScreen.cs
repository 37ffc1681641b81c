/*
 * Shows the run totals built from stored stats, switches music to the title track, and hides the
 * continue button while UI input is off. A coroutine waits buttonFadeInDelay, fades the button's
 * image and label from clear to white over buttonFadeInDuration, then turns input back on, so the
 * button can only be used once visible. ChangeScene disables input again and fades out before
 * loading the named scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using UnityEngine.InputSystem;

public class TotalsScreen : MonoBehaviour
{
    LevelStatsData totals;

    [SerializeField]
    GameObject fadeObject;
    [SerializeField]
    float sceneFadeDuration;
    [SerializeField]
    float buttonFadeInDelay;  
    [SerializeField]
    float buttonFadeInDuration;
    [SerializeField]
    GameObject continueButton;

    [SerializeField]
    InputSystemUIInputModule inputModule;

    [SerializeField]
    TextMeshProUGUI timeText;
    [SerializeField]
    TextMeshProUGUI gemText;
    [SerializeField]
    TextMeshProUGUI deathText;

    private void Awake()
    {
        
    }

    /// on start of totalsscreen
    /// disables input and makes continue button invisible
    /// coroutine to fade the button in over user set time value
    private void Start()
    {
        totals = StoredValues.CalculateTotals();

        AudioManager.Instance.ReplaceCurrentTrack("Title", true, 0.5f);

        if (totals.hours < 1)
        {
            // Minutes are padded to two digits here, so 5 minutes 7 seconds shows as 05:07.
            timeText.text = totals.minutes.ToString().PadLeft(2, '0') + ":" + totals.seconds.ToString().PadLeft(2, '0');
        }
        else
        {
            timeText.text = totals.hours.ToString() + ":" + totals.minutes.ToString().PadLeft(2, '0') + ":" + totals.seconds.ToString().PadLeft(2, '0');
        }

        gemText.text = totals.gems.ToString() + "/" + totals.totalLevelGems.ToString();
        deathText.text = "x" + totals.deaths.ToString();

        // Input stays off until RevealButton finishes, so the invisible button cannot be clicked
        // or submitted.
        inputModule.enabled = false;
        // The label is looked up by its child name, so renaming that child makes this lookup fail.
        continueButton.GetComponent<Image>().color = Color.clear;
        continueButton.transform.Find("Text (TMP)").GetComponent<TextMeshProUGUI>().color = Color.clear;
        StartCoroutine(RevealButton(continueButton));
    }

    /// call to change the next scene
    /// fade in, wait then change scene
    public void ChangeScene(string sceneName)
    {
        inputModule.enabled = false;
        StartCoroutine(FadeToNextScene(sceneName));
    }

    IEnumerator FadeToNextScene(string sceneName)
    {
        fadeObject.SetActive(true);
        fadeObject.GetComponent<Fade>().ToggleFade(false, sceneFadeDuration);

        // The extra tenth of a second lets the fade complete before the scene is replaced.
        yield return new WaitForSeconds(sceneFadeDuration + 0.1f);
        SceneManager.LoadScene(sceneName);
    }

    public void WasInTotalsScreen()
    {
        AudioManager.Instance.wasInTotalsScreen = true;
    }

    /// coroutine to fade object passed into function in over buttonfadeinduration after an initial delay of buttonfadeindelay seconds
    IEnumerator RevealButton(GameObject button)
    {
        yield return new WaitForSeconds(buttonFadeInDelay);

        float timer = 0;
        Image buttonImage = button.GetComponent<Image>();
        TextMeshProUGUI buttonText = continueButton.transform.Find("Text (TMP)").GetComponent<TextMeshProUGUI>();
        while (timer < buttonFadeInDuration)
        {
            // timer divided by duration runs from 0 toward 1, so 0.25 seconds into a 1 second fade
            // gives quarter-opaque white.
            buttonImage.color = buttonText.color = Color.Lerp(Color.clear, Color.white, timer / buttonFadeInDuration);
            timer += Time.deltaTime;
            yield return null;
        }
        // The loop ends before reaching exactly 1, so full white is set explicitly before input
        // returns.
        buttonImage.color = buttonText.color = Color.white;
        inputModule.enabled = true;
    }
}
