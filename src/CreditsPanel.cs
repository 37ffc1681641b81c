/*
 * Scrolls a content rect from startingY to endingY over scrollTimeTotal while the object is
 * enabled. Each time the end is reached it starts over from startingY. Disabling stops the scroll
 * and puts the content back at startingY.
 */
using System.Collections;
using UnityEngine;

public class CreditsPanel : MonoBehaviour
{
    [SerializeField] RectTransform rect;
    [SerializeField] float scrollTimeTotal;
    [SerializeField] float startingY;
    [SerializeField] float endingY;
    Coroutine corr;

    private void OnEnable()
    {
        ResetContentPosition();
        StartScroll();
    }

    private void OnDisable()
    {
        ResetContentPosition();
    }

    public void ResetContentPosition()
    {
        // Stops any running scroll first, so an old coroutine does not keep moving the rect after
        // the reset.
        if (corr != null)
        {
            StopCoroutine(corr);
            corr = null;
        }

        rect.anchoredPosition = new Vector2(0f, startingY);
    }

    public void StartScroll()
    {
        corr = StartCoroutine(ScrollContent());
    }

    IEnumerator ScrollContent()
    {
        float timer = 0;

        while (timer < scrollTimeTotal)
        {
            timer += Time.deltaTime;
            rect.anchoredPosition = new Vector2(0f, Mathf.Lerp(startingY, endingY, timer / scrollTimeTotal));
            yield return null;
        }

        rect.anchoredPosition = new Vector2(0f, endingY);
        StopCoroutine(corr);
        corr = StartCoroutine(ScrollContent());
    }
}
