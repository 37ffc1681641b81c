/*
 * Counts elapsed play time as hours, minutes and seconds, shows it in a HUD panel and copies it to
 * StoredValues every frame. Start slides the panel in after slideDelay, and counting begins once
 * that same delay has passed. Each time the minute value changes, a stopwatch pulse animates the
 * icon scale, font size and text colour, unless hideUI is set. A single static Instance is kept,
 * and a later duplicate destroys its own component.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CompletionTimer : MonoBehaviour
{
    public static CompletionTimer Instance;
    public bool enableTimer { get; set; }
    [SerializeField] TextMeshProUGUI text;
    [SerializeField] Image stopwatchIcon;
    public bool hideUI;
    float secondsTimer;
    int hours, minutes, seconds;
    [SerializeField] Vector2 startingPosition;
    [SerializeField] Vector2 endingPosition;
    [SerializeField] AnimationCurve tweenCurve;
    [SerializeField] Gradient colorGradient;
    [SerializeField] float slideDelay;
    [SerializeField] float slideTime;
    [SerializeField] float tweenTime;
    Vector3 scaleVec;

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
        scaleVec = new Vector3(1, 1, 0);
        GetComponent<RectTransform>().anchoredPosition = startingPosition;
        ToggleSlide(true, slideDelay);
        StartCoroutine(StartTimer());
    }

    void Update()
    {
        if (enableTimer)
        {
            // Holds the previous minute value so a minute rollover can be detected below.
            float oldMinutes = minutes;
            secondsTimer += Time.deltaTime;
            // Both values come from the accumulated float; for example, secondsTimer 125.4 gives
            // seconds 5 and minutes 2.
            seconds = Mathf.FloorToInt(secondsTimer % 60);
            minutes = Mathf.FloorToInt(secondsTimer / 60);

            // At 3600 s, minutes reaches 60. An hour is added and only the whole part of
            // secondsTimer is removed, so 3600.02 becomes 0.02 and counting restarts near zero.
            if (minutes == 60)
            {
                hours += 1;
                minutes = 0;
                secondsTimer -= (int)secondsTimer;
            }


            if (minutes != oldMinutes && !hideUI)
            {
                StartCoroutine(Tween());
            }

            // Under one hour the format is m:ss, for example 2:05. From the first hour on it is
            // h:mm:ss, for example 1:02:05.
            if (hours < 1)
            {
                text.text = minutes.ToString() + ":" + seconds.ToString().PadLeft(2, '0');
            }
            else
            {
                text.text = hours.ToString() + ":" + minutes.ToString().PadLeft(2, '0') + ":" + seconds.ToString().PadLeft(2, '0');
            }

            // Written every frame while counting, so the stored values always match the last shown
            // time.
            StoredValues.timeHours = hours;
            StoredValues.timeMinutes = minutes;
            StoredValues.timeSeconds = seconds;
        }
    }


    public void ToggleSlide(bool in_, float delay = 0f)
    {
        if (hideUI) { return; }

        if (in_)
        {
            StartCoroutine(Slide(startingPosition, endingPosition, delay));
        }
        else
        {
            StartCoroutine(Slide(endingPosition, startingPosition, delay));
        }
    }

    /// <summary>
    /// The delay uses real time, but the movement uses scaled deltaTime, so the slide stalls while
    /// timeScale is zero.
    /// </summary>
    IEnumerator Slide(Vector2 start, Vector2 end, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        float timer = 0f;
        RectTransform rt = gameObject.GetComponent<RectTransform>();

        while (timer < slideTime)
        {
            timer += Time.deltaTime;
            rt.anchoredPosition = Vector2.Lerp(start, end, timer / slideTime);
            yield return null;
        }

        rt.anchoredPosition = end;
    }

    IEnumerator Tween()
    {
        // The icon's z scale stays at 1, because scaleVec has a zero z component and
        // Vector3.forward adds 1 after the curve multiply.
        gameObject.GetComponent<Animator>().SetTrigger("Stopwatch");
        Vector2 originalScale = stopwatchIcon.rectTransform.localScale;
        float originalFontSize = text.fontSize;
        float timer = 0f;

        while (timer < tweenTime)
        {
            timer += Time.deltaTime;
            float lerp = tweenCurve.Evaluate(timer / tweenTime);
            stopwatchIcon.rectTransform.localScale = scaleVec * lerp + Vector3.forward;
            text.fontSize = originalFontSize * lerp;
            text.color = colorGradient.Evaluate(timer / tweenTime);
            yield return null;
        }

        // Font size and icon scale go back to their captured values, while the text colour is set
        // to white rather than to its earlier colour.
        text.fontSize = originalFontSize;
        text.color = Color.white;
        stopwatchIcon.rectTransform.localScale = originalScale;
    }

    /// <summary>
    /// Uses scaled time, unlike Slide's realtime delay, so counting does not start while timeScale
    /// is zero.
    /// </summary>
    IEnumerator StartTimer()
    {
        yield return new WaitForSeconds(slideDelay);
        enableTimer = true;
    }
}
