/*
 * Pauses and resumes play in a level and runs the pause menu's confirmation dialogs and scene
 * changes. Awake starts the level's music track. Start keeps the pause action off for a short
 * delay and records the Music mixer level, so pausing can lower it by 10 and resuming can put it
 * back. TogglePause switches time scale, player input, the pause panel and the gem counter
 * together. Scene changes fade out first, then load the scene and restore time and audio.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;

public class PauseMenu : MonoBehaviour
{
    [SerializeField]
    GameObject pausePanel;

    [SerializeField]
    GameObject fadeObject;

    private GameObject currentDestructiveAction;
    [SerializeField]
    GameObject destructiveActionMenu;
    [SerializeField]
    GameObject destructiveActionReplay;

    //The currently selected gameobject when the pause menu gets activated
    [SerializeField]
    GameObject resumeButton;

    private GameObject lastButton;

    [SerializeField]
    float enablePauseDelay;

    [SerializeField]
    EventSystem eventSystem;

    [SerializeField]
    InputSystemUIInputModule inputModule;

    [SerializeField]
    float sceneFadeDuration;

    bool paused;

    [SerializeField]
    string levelTrackName;

    [SerializeField]
    string optionalSecondaryFragment;

    float originalMusicVolume;

    private void Awake()
    {
        bool playImmediately = false;

        // An empty fragment name is turned into null and the track plays immediately. A non-empty
        // name is passed on with playImmediately left false.
        if (optionalSecondaryFragment == "")
        {
            optionalSecondaryFragment = null;
            playImmediately = true;
        }

        AudioManager.Instance.ReplaceCurrentTrack(levelTrackName, playImmediately, 0.5f, optionalSecondaryFragment);

        StoredValues.ResetRelativeValues();
    }

    void Start()
    {
        // The pause action map stays off until EnablePausing turns it back on after
        // enablePauseDelay seconds.
        Player.Instance.pc.Pause.Disable();

        //Prevents accidental pausing that can occur...
        StartCoroutine(EnablePausing());

        // This level is read only once. Resuming and changing scene both set Music back to it, not
        // to whatever Music is at that moment.
        AudioManager.Instance.mixer.GetFloat("Music", out originalMusicVolume);
    }

    void Update()
    {
        if (Player.Instance.pc.Pause.Pause.WasPressedThisFrame())
        {
            TogglePause();
        }
    }

    public void ToggleDestructiveAction(bool enable)
    {
        // SwitchDestructiveAction must already have set which dialog this is.
        currentDestructiveAction.SetActive(enable);
        
        if (enable == true)
        {
            // Each dialog needs a Panel/Buttons/Button_No child path, so that No is the button
            // selected first.
            eventSystem.SetSelectedGameObject(currentDestructiveAction.transform.Find("Panel").Find("Buttons").Find("Button_No").gameObject);
        }
        else
        {
            eventSystem.SetSelectedGameObject(lastButton);
        }
    }

    //Sets the current destructive action context -- (loading a new level, restarting the current level..)
    public void SwitchDestructiveAction(GameObject destrictiveAction)
    {
        currentDestructiveAction = destrictiveAction;
    }

    public void SetLastButton(GameObject button)
    {
        lastButton = button;
    }

    public void TogglePause()
    {
        if (!paused)
        {
            paused = true;
            // A time scale of 0 freezes scaled time. For that reason FadeToNextScene waits in real
            // time.
            Time.timeScale = 0;
            pausePanel.SetActive(true);
            Player.Instance.pc.Main.Disable();
            GemCounter.Instance.ToggleSlide(true, 0f);

            //Mute SFX
            AudioManager.Instance.mixer.SetFloat("SFX_Looping", -60f);
            // Music is lowered 10 dB below the recorded level, so -5 becomes -15.
            AudioManager.Instance.mixer.SetFloat("Music", originalMusicVolume - 10);
        }
        else
        {
            paused = false;
            Time.timeScale = 1;
            pausePanel.SetActive(false);
            Player.Instance.pc.Main.Enable();
            GemCounter.Instance.ToggleSlide(false, 0f);

            //In the case the player was in the middle of selecting "No" for ReplayButton or MenuButton
            if (currentDestructiveAction)
            { 
                currentDestructiveAction.SetActive(false);
            }

            //Set default selected to the resume button
            eventSystem.SetSelectedGameObject(resumeButton);

            // Looping effects get the SFX group's current level back, not a stored value.
            float sfxVolume = -60f;
            AudioManager.Instance.mixer.GetFloat("SFX", out sfxVolume);

            AudioManager.Instance.mixer.SetFloat("SFX_Looping", sfxVolume);
            AudioManager.Instance.mixer.SetFloat("Music", originalMusicVolume);
        }
    }

    IEnumerator EnablePausing()
    {
        yield return new WaitForSeconds(enablePauseDelay);
        Player.Instance.pc.Pause.Enable();
    }

    //Wrapper to wait for the fade to occur before loading the next scene...
    public void ChangeScene(string sceneName)
    {
        inputModule.enabled = false;
        StartCoroutine(FadeToNextScene(sceneName));
    }

    IEnumerator FadeToNextScene(string sceneName)
    {
        fadeObject.SetActive(true);
        fadeObject.GetComponent<Fade>().ToggleFade(false, sceneFadeDuration, 0.0f);

        // This is a fixed 0.6 real seconds whatever sceneFadeDuration is. It runs in real time
        // because time may still be frozen from pausing.
        yield return new WaitForSecondsRealtime(0.6f);

        //Load scene
        SceneManager.LoadScene(sceneName);
        
        //Unfreeze time
        Time.timeScale = 1;

        // Time scale and mixer values are global and carry into the loaded scene, so the pause
        // mute and the lowered music are undone here.
        float sfxVolume = -60f;
        AudioManager.Instance.mixer.GetFloat("SFX", out sfxVolume);

        AudioManager.Instance.mixer.SetFloat("SFX_Looping", sfxVolume);
        AudioManager.Instance.mixer.SetFloat("Music", originalMusicVolume);
    }


    //METHOD FOR RESTART BUTTON...
    public void RestartCurrentLevel()
    {
        inputModule.enabled = false;
        // Reloads the active scene by name, through the same fade as other scene changes.
        StartCoroutine(FadeToNextScene(SceneManager.GetActiveScene().name));
    }


    //Debug function to make the gem noise
    private void OnMouseDown()
    {
        // Runs when this object's collider is clicked. It logs the selected UI object and plays
        // the gem sound at the player's position.
        Debug.Log(eventSystem.currentSelectedGameObject);
        AudioManager.Instance.PlaySoundAt("GemCollected", Player.Instance.transform.position, AudioRolloffMode.Linear, 0f, 1f);
    }
}
