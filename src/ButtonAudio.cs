/*
 * Plays menu sounds at the main camera's position when a UI element is selected or submitted. A
 * static flag, shared by every instance, mutes the first selection after a scene loads whose name
 * lacks "Level".
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonAudio : MonoBehaviour, ISelectHandler, ISubmitHandler
{
    static bool firstSelected;

    private void Awake()
    {
        if (firstSelected) { return; }

        if (!SceneManager.GetActiveScene().name.Contains("Level"))
        {
            firstSelected = true;
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (firstSelected)
        {
            firstSelected = false;
            return;
        }

        AudioManager.Instance.PlaySoundAt("MenuSelect", Camera.main.transform.position);
    }

    public void OnSubmit(BaseEventData eventData)
    {
        AudioManager.Instance.PlaySoundAt("MenuConfirm", Camera.main.transform.position);
    }
}
