/*
 * Runs the timed ending cutscene as one coroutine, so the order of its steps is the timeline. The
 * music fades, particles start, the character idles while the camera shakes and crumbling plays,
 * then runs right until a fade. After that it loads the credits scene. The waits between steps
 * come from the serialized durations, apart from a fixed 0.25 s pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CutsceneSequence : MonoBehaviour
{
    [SerializeField] private Fade fadeObj;
    [SerializeField] private CameraShake cameraShake;
    [SerializeField] private Animator playerAnim;
    [SerializeField] private SpriteRenderer playerSprite;
    [SerializeField] private Rigidbody2D playerRb;
    [SerializeField] private float playerSpeed;
    [SerializeField] private ParticleSystem[] particleSystems;
    [SerializeField] private float startingWaitTime;
    [SerializeField] private float ajninIdleDuration;
    [SerializeField] private float ajninRunDuration;
    [SerializeField] private float timeAfterFadeOut;
    [SerializeField] private AudioSource crumblingSound;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(EndSequence());
    }

    IEnumerator EndSequence()
    {
        AudioManager.Instance.FadeMusic(false, 1.5f);
        yield return new WaitForSeconds(startingWaitTime);

        for(int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].Play();
        }

        // This short fixed pause separates the particles from the idle animation, shake and sound.
        yield return new WaitForSeconds(0.25f);
        playerAnim.Play("Ajnin_Idle");
        cameraShake.Shake();
        crumblingSound.Play();
        yield return new WaitForSeconds(ajninIdleDuration);
        playerSprite.flipX = false;
        playerAnim.Play("Ajnin_Run");
        // The velocity is set once and is not reset here, so the character keeps running through
        // the fade until the scene changes.
        playerRb.velocity = playerSpeed * Vector2.right;
        yield return new WaitForSeconds(ajninRunDuration);
        fadeObj.ToggleFade(false, 1, 0);
        yield return new WaitForSeconds(timeAfterFadeOut);
        // Loads by name, so a scene called "Credits" must be in the build.
        SceneManager.LoadScene("Credits");
    }

}
