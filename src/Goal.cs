/*
 * Ends the level when the player enters its trigger. It locks player input and the pause action,
 * stops and hides the completion timer, plays the win music and sound, and starts a fade. It then
 * hides its own sprite and particles and loads sceneName after fadeDelay plus 0.5 seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Goal : MonoBehaviour
{
    [SerializeField] private float fadeDelay;
    [SerializeField] private string sceneName;

    // Start is called before the first frame update
    private void Start()
    {
        
    }

    // Update is called once per frame
    private void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            Player.Instance.pc.Pause.Disable();
            CompletionTimer.Instance.enableTimer = false;
            CompletionTimer.Instance.ToggleSlide(false);
            PlayerArt.Instance.levelFinished = true;
            Player.Instance.pc.Main.Disable();
            Player.Instance.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            AudioManager.Instance.StopCurrentTrack();
            AudioManager.Instance.SetCurrentTrack("Win_Part1");
            AudioManager.Instance.PlayCurrentTrack(false, "Win_Part2");
            AudioManager.Instance.PlaySoundAt("GemCollected", Camera.main.transform.position, AudioRolloffMode.Logarithmic, 0.0f, 1);

            FindObjectOfType<Fade>().ToggleFade(false, 0.5f, fadeDelay);

            StartCoroutine(GoToNextScene());

            // Only the renderer and particles are turned off, not the GameObject, because
            // deactivating the GameObject would stop the GoToNextScene coroutine.
            GetComponent<SpriteRenderer>().enabled = false;
            GetComponent<ParticleSystem>().Stop();
        }
    }

    private IEnumerator GoToNextScene()
    {
        // Matches the 0.5 and fadeDelay passed to the fade above.
        yield return new WaitForSeconds(fadeDelay + 0.5f);

        SceneManager.LoadScene(sceneName);
    }
}
