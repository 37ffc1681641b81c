/*
 * Locks and hides the cursor and loads options and save data at startup, while its public methods
 * load the main menu and play the splash stinger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
    private void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        StoredValues.LoadOptionsData();
        StoredValues.LoadData();
    }

    public void ChangeScene()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void PlaySplashScreenStinger()
    {
        AudioManager.Instance.SetCurrentTrack("SplashScreen");
        AudioManager.Instance.PlayCurrentTrack();
    }
}
