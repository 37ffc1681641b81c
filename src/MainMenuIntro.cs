using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using TMPro;

public class MainMenuIntro : MonoBehaviour
{
    [SerializeField]
    InputSystemUIInputModule inputModule;

    [SerializeField]
    private Animator backgroundAnim, ajninAnim;

    [SerializeField]
    private Image castle;

    [SerializeField]
    private Sprite castleCrumbled;

    Coroutine corr_uiFade, corr_enableInput, corr_fadeInDelay;

    [SerializeField]
    float startDelay;
    [SerializeField]
    Image titleLogo;
    [SerializeField]
    RectTransform gradient, buttons, copyright;

    //The starting sliding positions at the bottom of the screen...
    [SerializeField]
    Vector2 gradientStartingPosAnchored, buttonsStartingPosAnchored, copyrightStartingPosAnchored;

    //The ending positions in the middle of the screen... 
    [SerializeField]
    Vector2 gradientEndingPosAnchored, buttonsEndingPosAnchored, copyrightEndingPosAnchored;

    //The time in which it takes for the logo to fade in...
    [SerializeField]
    float titleFadeDuration;

    //The time in which it takes for the copyright to fade in...
    [SerializeField]
    float copyrightFadeDuration;

    //Delay before copyright starts fading in...
    [SerializeField]
    float copyrightFadeDelay;

    //Delay before the buttons start to slide into place...
    [SerializeField]
    float buttonAppearDelay;

    //The time in which it takes for the buttons to slide into place...
    [SerializeField]
    float buttonAppearDuration;

    //Delay before the player can provide input to the game...
    [SerializeField]
    float inputEnableDelay;

    Vector2 gradientVel, buttonsVel, copyrightVel;

    void Start()
    {
        //Disable the input module so nothing can be clicked immediately...
        inputModule.enabled = false;

        //Set the titleLogo's opacity to transparent
        titleLogo.color = Color.clear;

        //Set the positions to start sliding from...
        gradient.anchoredPosition = gradientStartingPosAnchored;
        buttons.anchoredPosition = buttonsStartingPosAnchored;
        copyright.anchoredPosition = copyrightStartingPosAnchored;

        //Set the copyright's opacity to transparent
        copyright.GetComponent<TextMeshProUGUI>().color = Color.clear;

        // This handle is never cleared. A press after the sequence has finished still runs the
        // skip branch, which only re-applies the final state and then disables this script.
        corr_uiFade = StartCoroutine(UISequence());

        // After the game is beaten, the intro shows the crumbled castle and plays the "NoAjnin"
        // state.
        if (StoredValues.levelNumber == StoredValues.GameBeatenValue)
        {
            ajninAnim.Play("NoAjnin");
            castle.sprite = castleCrumbled;
        }
    }

    void Update()
    {
        if (corr_uiFade != null)
        {
            // Keyboard.current is null when no keyboard is attached. GamepadAnyButton uses its
            // default here, so sticks and the d-pad do not skip.
            if ((Keyboard.current != null && Keyboard.current.anyKey.wasPressedThisFrame) || GamepadAnyButton())
            {
                //Stop all coroutines...
                StopCoroutine(corr_uiFade);
                // These are null when the skip comes before buttonAppearDelay has passed, since
                // UISequence has not started them yet.
                if (corr_enableInput != null)
                {
                    StopCoroutine(corr_enableInput);
                }
                if (corr_fadeInDelay != null)
                {
                    StopCoroutine(corr_fadeInDelay);
                }

                //Put all UI elements at their resting position instantaneously...
                backgroundAnim.Play("DefaultPosition");
                titleLogo.color = Color.white;
                copyright.GetComponent<TextMeshProUGUI>().color = Color.white;
                gradient.anchoredPosition = gradientEndingPosAnchored;
                buttons.anchoredPosition = buttonsEndingPosAnchored;
                copyright.anchoredPosition = copyrightEndingPosAnchored;

                //Player can provide input now...
                inputModule.enabled = true;

                //This script is no longer needed...
                this.enabled = false;
            }
        }
    }

    IEnumerator UISequence()
    {
        yield return new WaitForSeconds(startDelay);

        //slowly fade in the logo...
        float timer = 0.0f;
        while (timer < titleFadeDuration)
        {
            timer += Time.deltaTime;
            titleLogo.color = Color.Lerp(Color.clear, Color.white, timer / titleFadeDuration);
            yield return null;
        }
        titleLogo.color = Color.white;

        yield return new WaitForSeconds(buttonAppearDelay);
        // Both delays count from this point, not from Start. Example: startDelay 1,
        // titleFadeDuration 2, buttonAppearDelay 0.5 and inputEnableDelay 1 turn input on about
        // 4.5 s after Start.
        corr_enableInput = StartCoroutine(EnableInput());
        corr_fadeInDelay = StartCoroutine(FadeInCopyright());

        //slowly slide in the buttons, as well as the copyright...
        timer = 0.0f;
        // SmoothDamp only approaches its target. The extra 1.5 s lets the motion settle before the
        // exact end positions are set below.
        while (timer < buttonAppearDuration + 1.5f)
        {
            timer += Time.deltaTime;
            // Each element needs its own velocity field kept between frames, because SmoothDamp
            // reads and updates it every call.
            gradient.anchoredPosition = Vector2.SmoothDamp(gradient.anchoredPosition, gradientEndingPosAnchored, ref gradientVel, buttonAppearDuration);
            buttons.anchoredPosition = Vector2.SmoothDamp(buttons.anchoredPosition, buttonsEndingPosAnchored, ref buttonsVel, buttonAppearDuration);
            copyright.anchoredPosition = Vector2.SmoothDamp(copyright.anchoredPosition, copyrightEndingPosAnchored, ref copyrightVel, buttonAppearDuration);
            yield return null;
        }

        gradient.anchoredPosition = gradientEndingPosAnchored;
        buttons.anchoredPosition = buttonsEndingPosAnchored;
        copyright.anchoredPosition = copyrightEndingPosAnchored;
    }

    IEnumerator EnableInput()
    {
        yield return new WaitForSeconds(inputEnableDelay);
        inputModule.enabled = true;
    }

    IEnumerator FadeInCopyright()
    {
        yield return new WaitForSeconds(copyrightFadeDelay);

        //slowly fade in the copyright...
        float timer = 0.0f;
        TextMeshProUGUI copyrightText = copyright.GetComponent<TextMeshProUGUI>();
        while (timer < copyrightFadeDuration)
        {
            timer += Time.deltaTime;
            copyrightText.color = Color.Lerp(Color.clear, Color.white, timer / copyrightFadeDuration);
            yield return null;
        }
        copyrightText.color = Color.white;
    }

    /// <summary>
    /// Buttons count only on the frame they are pressed. Sticks and the d-pad are read as held
    /// values past 0.5 on an axis, so they return true on every frame they are held.
    /// </summary>
    public static bool GamepadAnyButton(bool includeDPadAndJoystick = false)
    {
        // Controller buttons...
        Gamepad gamepad = Gamepad.current;
        // Gamepad.current is null when no gamepad is connected.
        if (gamepad != null)
        {
            if (gamepad.buttonNorth.wasPressedThisFrame ||
                gamepad.buttonSouth.wasPressedThisFrame ||
                gamepad.buttonEast.wasPressedThisFrame ||
                gamepad.buttonWest.wasPressedThisFrame ||
                gamepad.startButton.wasPressedThisFrame ||
                gamepad.leftShoulder.wasPressedThisFrame ||
                gamepad.leftTrigger.wasPressedThisFrame ||
                gamepad.rightShoulder.wasPressedThisFrame ||
                gamepad.rightTrigger.wasPressedThisFrame
            )
            {
                return true;
            }
        }

        // DPad and Joystick check... Useful to disable fo navigation screens.
        if (includeDPadAndJoystick && gamepad != null)
        {
            Vector2 leftStick = gamepad.leftStick.ReadValue();
            if (leftStick.x < -0.5f) return true;
            if (leftStick.x > 0.5f) return true;
            if (leftStick.y < -0.5f) return true;
            if (leftStick.y > 0.5f) return true;

            Vector2 dpad = gamepad.dpad.ReadValue();
            if (dpad.x < -0.5f) return true;
            if (dpad.x > 0.5f) return true;
            if (dpad.y < -0.5f) return true;
            if (dpad.y > 0.5f) return true;
        }
        return false;
    }
}
