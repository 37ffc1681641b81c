/*
 * Runs the level map screen between levels. It calls AudioManager.FadeMusic, slides the map into
 * place, runs the player sprite to the right and lights the route lines up to the current level.
 * After that it fades to black and loads that level's scene. Start launches all three coroutines
 * together, and each waits its own scaled-time delay. StoredValues supplies the level number, the
 * total level count and the scene name prefix.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelMap : MonoBehaviour
{
    [SerializeField] RectTransform map;
    [SerializeField] Vector2 mapStartPos, mapEndPos;
    Vector2 mapVel;
    [SerializeField] float mapSlideInTime;
    [SerializeField] float mapSlideInDelay;
    [SerializeField] float mapLinesAppearDelay;
    [SerializeField] Image[] levelLines;
    [SerializeField] Color dimmedLine;
    [SerializeField] float blinkingInterval;
    [SerializeField] Fade fadeObj;
    [SerializeField] float fadeOutDelay;
    [SerializeField] float fadeDuration;
    [SerializeField] float delayBetweenFadeAndSceneChange;

    [SerializeField] Animator playerAnim;
    [SerializeField] SpriteRenderer playerSprite;
    [SerializeField] Rigidbody2D playerRb;
    [SerializeField] float playerSpeed;


    void Start()
    {
        AudioManager.Instance.FadeMusic(false, 1f);
        map.anchoredPosition = mapStartPos;

        // Every line starts invisible, and ShowMapLines reveals the lines up to the current level
        // later.
        for (int i = 0; i < levelLines.Length; i++)
        {
            levelLines[i].color = Color.clear;
        }

        StartCoroutine(SlideMapIn());
        StartCoroutine(ShowMapLines());
        StartCoroutine(FadeOutAndChangeScene());
    }

    void Update()
    {
        
    }

    IEnumerator SlideMapIn()
    {
        yield return new WaitForSeconds(mapSlideInDelay);

        float timer = 0;
        // SmoothDamp with smoothTime mapSlideInTime only approaches the target, so the loop runs
        // 1.5 s longer and then snaps to mapEndPos.
        while (timer < mapSlideInTime + 1.5f)
        {
            timer += Time.deltaTime;
            map.anchoredPosition = Vector2.SmoothDamp(map.anchoredPosition, mapEndPos, ref mapVel, mapSlideInTime);
            yield return null;
        }

        map.anchoredPosition = mapEndPos;
    }

    IEnumerator ShowMapLines()
    {
        yield return new WaitForSeconds(mapLinesAppearDelay);
        playerSprite.flipX = false;
        playerAnim.Play("Ajnin_Run");
        playerRb.velocity = playerSpeed * Vector2.right;

        // Beyond the last level no lines are shown, but the player still runs.
        if (StoredValues.levelNumber > StoredValues.totalLevels)
        {
            yield break;
        }

        // Dims indices levelNumber-1 down to 0; for example, levelNumber 3 dims indices 2, 1 and
        // 0. levelLines must hold at least levelNumber entries.
        for (int i = StoredValues.levelNumber - 1; i > -1; i--)
        {
            levelLines[i].color = dimmedLine;
        }

        StartCoroutine(BlinkingLine(true));
    }

    /// <summary>
    /// Switches the current level's line between white and dimmed every blinkingInterval by
    /// starting a fresh copy of itself, with no end condition.
    /// </summary>
    IEnumerator BlinkingLine(bool light_or_dark)
    {
        if (light_or_dark)
        {
            levelLines[StoredValues.levelNumber - 1].color = Color.white;
        }
        else
        {
            levelLines[StoredValues.levelNumber - 1].color = dimmedLine;
        }
        
        yield return new WaitForSeconds(blinkingInterval);
        StartCoroutine(BlinkingLine(!light_or_dark));
    }

    IEnumerator FadeOutAndChangeScene()
    {
        yield return new WaitForSeconds(fadeOutDelay);
        fadeObj.ToggleFade(false, fadeDuration);
        yield return new WaitForSeconds(delayBetweenFadeAndSceneChange);
        // The scene name is the prefix followed by the number; for example, a prefix "Level" and
        // number 2 load "Level2".
        SceneManager.LoadScene(StoredValues.levelNamePrefix + StoredValues.levelNumber.ToString());
    }
}
