/*
 * Plays an ending sequence in the UI: the castle middle shakes and sinks, then a gradient slides
 * in while the credits start and a skip button fades in. Start hides the button, places the
 * gradient at its start position and launches ShakeAndMoveDown. After the shake that coroutine
 * waits, then starts EnableCredits without waiting for it, so the credit delay and the gradient
 * slide run at the same time. UI input is switched on only once the button has fully faded in.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

public class CastleCrumble : MonoBehaviour
{
    [SerializeField] private RectTransform castleMiddle;
    [SerializeField] private float radius;
    [SerializeField] private float maxDuration;
    [SerializeField] private float verticalOffset;

    private Vector3 originalPosition;

    [Header("Credits")]
    [SerializeField] private float gradientSlideDelay;
    [SerializeField] private float creditsPlayDelay;
    [SerializeField] private Credits credits;
    [SerializeField] private float gradientSlideInDuration;
    [SerializeField] private RectTransform gradient;
    [SerializeField] private Vector2 gradientStartingPosAnchored;
    [SerializeField] private Vector2 gradientEndingPosAnchored;
    private Vector2 gradientVel;

    [SerializeField] private InputSystemUIInputModule inputModule;
    [SerializeField] private Button skipButton;
    [SerializeField] private float buttonFadeInDuration;

    // Start is called before the first frame update
    void Start()
    {
        // The chained assignment makes both the button image and its label fully transparent.
        skipButton.GetComponent<Image>().color = skipButton.transform.Find("Text (TMP)").GetComponent<TextMeshProUGUI>().color = Color.clear;
        gradient.anchoredPosition = gradientStartingPosAnchored;
        StartCoroutine(ShakeAndMoveDown());
    }


    IEnumerator ShakeAndMoveDown()
    {
        RectTransform rt = castleMiddle.GetComponent<RectTransform>();
        originalPosition = rt.anchoredPosition;

        float timer = 0;
        // This is the y the castle sinks to; the x stays at its original value except for the
        // shake.
        float finalyPos = originalPosition.y + verticalOffset;

        while(timer < maxDuration)
        {
            // Each frame picks a fresh x inside ±radius while y moves linearly; e.g. with
            // maxDuration 2, at timer 1 the y is halfway to finalyPos.
            float newX = originalPosition.x + Random.Range(-radius, radius);
            float newY = Mathf.Lerp(originalPosition.y, finalyPos, timer / maxDuration);

            rt.anchoredPosition = new Vector2(newX, newY);
            timer += Time.deltaTime;
            yield return null;
        }

        // The loop stops on whatever jittered x and partial y the last frame produced, so this
        // snaps to the exact end position.
        rt.anchoredPosition = new Vector2(originalPosition.x, finalyPos);
        yield return new WaitForSeconds(gradientSlideDelay);
        // Not yielded on, so EnableCredits waits out its own delay in parallel with the gradient
        // slide below.
        StartCoroutine(EnableCredits());
        timer = 0;


        // SmoothDamp with smoothTime gradientSlideInDuration only approaches the target, so the
        // loop runs 1.5 s longer to let it settle; no final snap follows, so the gradient can stop
        // slightly short.
        while (timer < gradientSlideInDuration + 1.5f)
        {
            timer += Time.deltaTime;
            gradient.anchoredPosition = Vector2.SmoothDamp(gradient.anchoredPosition, gradientEndingPosAnchored, ref gradientVel, gradientSlideInDuration);
            yield return null;
        }
    }

    IEnumerator EnableCredits()
    {
        yield return new WaitForSeconds(creditsPlayDelay);

        credits.enabled = true;
        float timer = 0;

        Image buttonImage = skipButton.GetComponent<Image>();
        TextMeshProUGUI buttonText = skipButton.transform.Find("Text (TMP)").GetComponent<TextMeshProUGUI>();
        while (timer < buttonFadeInDuration)
        {
            // Lerps from clear to white, fading alpha and colour together for both image and text.
            buttonImage.color = buttonText.color = Color.Lerp(Color.clear, Color.white, timer / buttonFadeInDuration);
            timer += Time.deltaTime;
            yield return null;
        }

        buttonImage.color = buttonText.color = Color.white;
        // Enabled only after the fade, so the skip button cannot be clicked while it is still
        // fading in.
        inputModule.enabled = true;
    }
}
