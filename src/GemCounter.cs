/*
 * Tracks the collected gem count on a HUD panel. Each Collectible.OnCollected event slides the
 * panel in, updates and pulses the text and icon, then slides the panel back out. All timing uses
 * unscaled time, so the sequence runs while the game is paused. ToggleSlide moves the panel on
 * demand, and hideUI suppresses both kinds of animation. A single static Instance is kept.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GemCounter : MonoBehaviour
{
    RectTransform rt;
    public static GemCounter Instance { get; private set; }
    public bool hideUI;
    public int gemCount;
    [SerializeField] TextMeshProUGUI text;
    [SerializeField] Image gemIcon;
    [SerializeField] float slideInTime;
    [SerializeField] float delayAfterSlideIn;
    [SerializeField] float tweenTime;
    [SerializeField] float delayAfterTween;
    [SerializeField] AnimationCurve tweenCurve;
    [SerializeField] Gradient colorGradient;
    [SerializeField] Vector2 origin;
    [SerializeField] Vector2 endingPosition;
    Vector3 scaleVec;
    Vector2 originalScale;
    float originalFontSize;
    Coroutine slideCorr;

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means a disabled counter receives no
        // collection events.
        Collectible.OnCollected += IncreaseCounter;
    }

    private void OnDisable()
    {
        Collectible.OnCollected -= IncreaseCounter;
    }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }    
    }

    void Start()
    {
        rt = GetComponent<RectTransform>();
        rt.anchoredPosition = origin;
        scaleVec = new Vector3(1,1,0);
        // Captured once so that each pulse can restore the icon scale and font size afterwards.
        originalScale = gemIcon.rectTransform.localScale;
        originalFontSize = text.fontSize;
    }

    void IncreaseCounter(int amount)
    {
        gemCount += amount;
        // Rises by one per event whatever the amount. For example, an amount of 5 adds 5 to
        // gemCount but only 1 here.
        StoredValues.gems++;
        if (!hideUI)
        {
            // Each collection starts its own sequence, so overlapping sequences move the same rect
            // and text at the same time.
            StartCoroutine(GemCounterSequence());
        }
    }

    IEnumerator GemCounterSequence()
    {
        float timer = 0;

        while (timer < slideInTime)
        {
            timer += Time.unscaledDeltaTime;
            rt.anchoredPosition = Vector2.Lerp(origin, endingPosition, timer / slideInTime);
            yield return null;
        }

        rt.anchoredPosition = endingPosition;
        yield return new WaitForSecondsRealtime(delayAfterSlideIn);
        GetComponent<Animator>().SetTrigger("Gem");
        // The count text changes only after the slide-in and its delay; after the third gem, for
        // example, it reads "x3".
        text.text = "x" + gemCount.ToString();
        timer = 0f;

        while (timer < tweenTime)
        {
            timer += Time.unscaledDeltaTime;
            float lerp = tweenCurve.Evaluate(timer / tweenTime);
            // z scale stays at 1 because scaleVec has zero z and Vector3.forward adds 1.
            gemIcon.rectTransform.localScale = scaleVec * lerp + Vector3.forward;
            text.fontSize = originalFontSize * lerp;
            text.color = colorGradient.Evaluate(timer / tweenTime);
            yield return null;
        }

        text.fontSize = originalFontSize;
        text.color = Color.white;
        gemIcon.rectTransform.localScale = originalScale;
        yield return new WaitForSecondsRealtime(delayAfterTween);
        
        // If the game is paused (timeScale at or below zero), the panel stays in view instead of
        // sliding out.
        if (Time.timeScale <= 0) { yield break; }
        
        timer = 0;

        while (timer < slideInTime)
        {
            timer += Time.unscaledDeltaTime;
            rt.anchoredPosition = Vector2.Lerp(endingPosition, origin, timer / slideInTime);
            yield return null;
        }

        rt.anchoredPosition = origin;
    }

    /// <summary>
    /// Starts from the current position, so an interrupted slide carries on from where it was. Only
    /// a slide started here is stopped first; sequences started by IncreaseCounter keep running.
    /// </summary>
    public void ToggleSlide(bool in_, float delay)
    {
        if (hideUI)
        {
            return;
        }

        if (slideCorr != null)
        {
            StopCoroutine(slideCorr);
        }

        if (in_)
        {
            slideCorr = StartCoroutine(Slide(rt.anchoredPosition, endingPosition, delay));
        }
        else
        {
            slideCorr = StartCoroutine(Slide(rt.anchoredPosition, origin, delay));
        }
    }

    IEnumerator Slide(Vector2 start, Vector2 end, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        float timer = 0f;

        RectTransform rt = gameObject.GetComponent<RectTransform>();

        while (timer < slideInTime)
        {
            timer += Time.unscaledDeltaTime;
            rt.anchoredPosition = Vector2.Lerp(start, end, timer / slideInTime);
            yield return null;
        }

        rt.anchoredPosition = end;
        // Cleared so that ToggleSlide knows no slide is running.
        slideCorr = null;
    }
}
