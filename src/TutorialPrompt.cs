/*
 * Shows a button prompt icon that follows a target transform, fades in or out on request, and
 * flickers between two frames of controller or keyboard art. The art set follows the device in
 * use: a key press picks keyboard art, gamepad button input picks controller art, and gamepad add
 * or remove events also swap it. All of these share currentIndex, so a swap keeps the current
 * flicker frame. Both sprite arrays need at least two entries.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class TutorialPrompt : MonoBehaviour
{
    [SerializeField] Sprite[] controllerImages;
    [SerializeField] Sprite[] keyboardImages;
    [SerializeField] SpriteRenderer icon;
    [SerializeField] float fadeDuration;
    [SerializeField] float flickerDuration;
    [SerializeField] float verticalOffset;
    [SerializeField] Transform target;
    [SerializeField] Vector2 targetOffset;
    int currentIndex;
    Coroutine fadeCorr;
    Vector2 origin;

    private void OnEnable()
    {
        InputSystem.onDeviceChange += SwitchArt;
    }

    private void OnDisable()
    {
        InputSystem.onDeviceChange -= SwitchArt;
    }

    void Start()
    {
        // Starts with controller art if any gamepad is present, and with keyboard art otherwise.
        if (Gamepad.current != null)
        {
            icon.sprite = controllerImages[currentIndex];
        }
        else
        {
            icon.sprite = keyboardImages[currentIndex];
        }

        icon.color = Color.clear;
        // Records the icon's resting local position, which is the base for the vertical offset
        // used when fading.
        origin = icon.transform.localPosition;
        StartCoroutine(Flicker());
    }

    void Update()
    {
        // Follows the target in world space every frame; converting from Vector2 sets z to 0.
        transform.position = new Vector2(target.position.x + targetOffset.x, target.position.y + targetOffset.y);

        if (Keyboard.current != null && Keyboard.current.anyKey.wasPressedThisFrame)
        {
            icon.sprite = keyboardImages[currentIndex];
        }
        else if (Gamepad.current != null)
        {
            // A gamepad button is checked only on frames where no keyboard key was pressed.
            if (MainMenuIntro.GamepadAnyButton())
            {
                icon.sprite = controllerImages[currentIndex];
            }
        }
    }

    public void TogglePrompt(bool toggle)
    {
        if (fadeCorr != null)
        {
            StopCoroutine(fadeCorr);
        }

        if (toggle)
        {
            fadeCorr = StartCoroutine(FadeObject(true));
        }
        else
        {
            fadeCorr = StartCoroutine(FadeObject(false));
        }
    }

    void SwitchArt(InputDevice device, InputDeviceChange change)
    {
        switch (change)
        {
            case InputDeviceChange.Added when device is Gamepad:
                icon.sprite = controllerImages[currentIndex];
                break;
            // Keyboard art comes back only when the removed gamepad leaves no current gamepad.
            case InputDeviceChange.Removed when device is Gamepad && Gamepad.current == null:
                icon.sprite = keyboardImages[currentIndex];
                break;
        }
    }

    IEnumerator FadeObject(bool fadeIn)
    {
        float timer = 0;
        // Colour starts from its current value but position starts from a fixed end. A reversed
        // fade therefore keeps opacity continuous while the icon jumps to its starting height.
        Color colorInitial = icon.color;
        Color colorFinal;
        Vector2 positionInitial;
        Vector2 positionFinal;

        if (fadeIn)
        {
            colorFinal = Color.white;
            positionInitial = origin;
            positionFinal = new Vector2(origin.x, origin.y + verticalOffset);
        }
        else
        {
            colorFinal = Color.clear;
            positionInitial = new Vector2(origin.x, origin.y + verticalOffset);
            positionFinal = origin;
        }

        while (timer < fadeDuration)
        {
            icon.color = Color.Lerp(colorInitial, colorFinal, timer / fadeDuration);
            icon.transform.localPosition = Vector2.Lerp(positionInitial, positionFinal, timer / fadeDuration);
            // The timer advances after the lerp, so the first frame uses t = 0.
            timer += Time.deltaTime;
            yield return null;
        }

        icon.color = colorFinal;
        icon.transform.localPosition = positionFinal;
    }

    /// <summary>
    /// Every flickerDuration seconds, flips currentIndex between 0 and 1, reapplies that frame from
    /// the current art set, then restarts itself with no end condition.
    /// </summary>
    IEnumerator Flicker()
    {
        yield return new WaitForSeconds(flickerDuration);

        if (currentIndex == 0)
        {
            currentIndex = 1;
        }
        else
        {
            currentIndex = 0;
        }

        // The art set is inferred from the current sprite: anything other than the first two
        // controller sprites is treated as keyboard art.
        if (icon.sprite == controllerImages[0] || icon.sprite == controllerImages[1])
        {
            icon.sprite = controllerImages[currentIndex];
        }
        else
        {
            icon.sprite = keyboardImages[currentIndex];
        }

        StartCoroutine(Flicker());
    }
}
