/*
 * Switches the input binding mask between the "Controller" and "Keyboard" groups depending on
 * whether a gamepad is connected, and briefly shows a controls hint made of three images. Start
 * picks the initial group from Gamepad.current and hides the hint, while RuntimeSwitch reacts to
 * device changes and restarts the hint coroutine. The slash image is moved onto the icon of the
 * group not in use. The running coroutine is held in corrCtls so a new switch or a PopUpControlsUI
 * call can stop it first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class InputSwitcher : MonoBehaviour
{
    [SerializeField] RectTransform ctlKeyboard;
    [SerializeField] RectTransform ctlController;
    [SerializeField] RectTransform ctlSlash;

    [SerializeField] float controlsPopupPersistTime;
    [SerializeField] float controlsFadeOutTime;
    /// <summary>
    /// Handle of the running hint coroutine, or null when no popup or fade is in progress.
    /// </summary>
    Coroutine corrCtls = null;

    public static InputSwitcher Instance { get; private set; }

    private void Awake()
    {
        // A second instance destroys only this component, not its GameObject, and leaves Instance
        // pointing at the first one.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Subscribing in OnEnable and removing in OnDisable keeps device-change callbacks from
    /// reaching a disabled component.
    /// </summary>
    private void OnEnable() => InputSystem.onDeviceChange += RuntimeSwitch;
    private void OnDisable() => InputSystem.onDeviceChange -= RuntimeSwitch;

    private void Start()
    {
        if (Gamepad.current != null)
        {
            Player.Instance.pc.bindingMask = InputBinding.MaskByGroup("Controller");
            ctlSlash.anchoredPosition = ctlKeyboard.anchoredPosition;
        }
        else
        {
            Player.Instance.pc.bindingMask = InputBinding.MaskByGroup("Keyboard");
            ctlSlash.anchoredPosition = ctlController.anchoredPosition;
        }

        // The hint starts hidden at launch and only appears on a later device change or a
        // PopUpControlsUI call.
        ctlKeyboard.GetComponent<Image>().color = Color.clear;
        ctlController.GetComponent<Image>().color = Color.clear;
        ctlSlash.GetComponent<Image>().color = Color.clear;
    }

    void RuntimeSwitch(InputDevice device, InputDeviceChange change)
    {
        switch (change)
        {
            case InputDeviceChange.Added when device is Gamepad:
                Player.Instance.pc.bindingMask = InputBinding.MaskByGroup("Controller");
                ctlSlash.anchoredPosition = ctlKeyboard.anchoredPosition;
                // Stopping the previous popup first keeps two coroutines from writing the image
                // colors at once.
                if (corrCtls != null) StopCoroutine(corrCtls);
                corrCtls = StartCoroutine(ControlsUIPopUp());
                break;
            // Only switches back to keyboard once no gamepad remains, so unplugging one of two
            // pads keeps the controller group.
            case InputDeviceChange.Removed when device is Gamepad && Gamepad.current == null:
                Player.Instance.pc.bindingMask = InputBinding.MaskByGroup("Keyboard");
                ctlSlash.anchoredPosition = ctlController.anchoredPosition;
                if (corrCtls != null) StopCoroutine(corrCtls);
                corrCtls = StartCoroutine(ControlsUIPopUp());
                break;
            default:
                break;
        }
    }

    IEnumerator ControlsUIPopUp()
    {
        // Skips the popup while time is slowed or paused, since WaitForSeconds and the scaled
        // deltaTime fade would stall at a timeScale of 0.
        if (Time.timeScale < 1)
            yield break;

        ctlKeyboard.GetComponent<Image>().color 
            = ctlController.GetComponent<Image>().color 
            = ctlSlash.GetComponent<Image>().color 
            = Color.white;

        yield return new WaitForSeconds(controlsPopupPersistTime);

        // With controlsFadeOutTime = 0.5, a timer of 0.25 gives a color halfway to clear, with
        // alpha 0.5.
        float timer = 0f;
        while (timer < controlsFadeOutTime)
        {
            timer += Time.deltaTime;
            ctlKeyboard.GetComponent<Image>().color 
                = ctlController.GetComponent<Image>().color 
                = ctlSlash.GetComponent<Image>().color 
                = Color.Lerp(Color.white, Color.clear, timer/controlsFadeOutTime);
            yield return null;
        }

        // Sets an exact clear color, which also covers a fade time of zero or less where the loop
        // never runs.
        ctlKeyboard.GetComponent<Image>().color 
            = ctlController.GetComponent<Image>().color 
            = ctlSlash.GetComponent<Image>().color 
            = Color.clear;

        corrCtls = null;
    }

    public void PopUpControlsUI(bool makeVisible)
    {
        // Cancels any pending fade so it cannot override the visibility set here.
        if (corrCtls != null)
        {
            StopCoroutine(corrCtls);
            corrCtls = null;
        }

        if (makeVisible)
        {
            ctlKeyboard.GetComponent<Image>().color 
            = ctlController.GetComponent<Image>().color 
            = ctlSlash.GetComponent<Image>().color 
            = Color.white;
        }
        else
        {
            ctlKeyboard.GetComponent<Image>().color 
            = ctlController.GetComponent<Image>().color 
            = ctlSlash.GetComponent<Image>().color 
            = Color.clear;
        }
    }
}
