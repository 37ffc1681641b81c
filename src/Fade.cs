/*
 * Fades a full-screen Image between black and clear, starting with a fade in from black when the
 * scene starts. ToggleFade cancels any fade in progress, so the latest call wins. Both the delay
 * and the fade use unscaled time, so fades still run while the game is paused.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Fade : MonoBehaviour
{
    [SerializeField] Image image;
    Coroutine corr;

    private void Start()
    {
        ToggleFade(true);
    }

    private void Update()
    {
        
    }

    public void ToggleFade(bool fadeIn, float fadeDuration = 0.5f, float delay = 0f)
    {
        if (corr != null)
        {
            StopCoroutine(corr);
        }

        corr = StartCoroutine(LerpFade(fadeIn, delay, fadeDuration));
    }
    
    /// <summary>
    /// Colours start from full black or full clear, not from the current colour, so a cancelled
    /// fade jumps to the new start colour.
    /// </summary>
    IEnumerator LerpFade(bool fadeIn, float delay, float fadeDuration)
    {
        yield return new WaitForSecondsRealtime(delay);

		float timer = 0;
		Color colorInitial;
		Color colorFinal;
		
		if (fadeIn)
		{
			colorInitial = Color.black;
			colorFinal = Color.clear;
		}
		else
		{
			colorInitial = Color.clear;
			colorFinal = Color.black;
		}

		while (timer < fadeDuration)
		{
            timer += Time.unscaledDeltaTime;
			image.color = Color.Lerp(colorInitial, colorFinal, timer / fadeDuration);
			yield return null;	
		}

		image.color = colorFinal;
    }
}
