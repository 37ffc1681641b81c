/*
 * Runs the credits screen. It starts the "Credits" music track, either faded in or played
 * directly, and scrolls the credits upward every frame. Once the content passes boundary, or
 * ChangeScene is called, it disables UI input, fades to black and loads a scene. The doOnce flag
 * keeps the boundary check from starting the transition again on later frames.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;

public class Credits : MonoBehaviour
{
    [SerializeField] RectTransform credits;
    [SerializeField] GameObject fadeObject;
    [SerializeField] float sceneFadeDuration;
    [SerializeField] float scrollSpeed;
    [SerializeField] float slowScroll;
    [SerializeField] float fastScroll;
    [SerializeField] float boundary;
    [SerializeField] bool fadeTrack = true;
    bool doOnce;
    [SerializeField] string nextScene;
    [SerializeField] InputActionAsset defaultInput;
    [SerializeField] InputSystemUIInputModule inputModule;
    
    
    void Start()
    {
        if (fadeTrack)
        {
            AudioManager.Instance.ReplaceCurrentTrack("Credits", true, 0.5f);
        }
        else
        {
            AudioManager.Instance.SetCurrentTrack("Credits");
            AudioManager.Instance.PlayCurrentTrack();
        }
    }

    void Update()
    {
        // Up input picks slowScroll, down input picks fastScroll, and no vertical input picks
        // scrollSpeed. All three move the content upward, scaled by frame time.
        Vector2 vec = defaultInput.FindActionMap("UI").FindAction("Navigate").ReadValue<Vector2>();

        if (vec.y > 0f)
        {
            credits.anchoredPosition += (Vector2.up * slowScroll) * Time.deltaTime;

        }
        else if (vec.y < 0f)
        {
            credits.anchoredPosition += (Vector2.up * fastScroll) * Time.deltaTime;
        }
        else
        {
            credits.anchoredPosition += (Vector2.up * scrollSpeed) * Time.deltaTime;
        }

        if (!doOnce && credits.anchoredPosition.y >= boundary)
        {
            doOnce = true;
            DisableButtonInput();
            StartCoroutine(FadeToNextScene(nextScene));
        }
    }

    public void ChangeScene(string sceneName)
    {
        // Setting doOnce here stops the boundary check from starting a second fade and load toward
        // nextScene.
        doOnce = true;
        DisableButtonInput();
        StartCoroutine(FadeToNextScene(sceneName));
    }

    System.Collections.IEnumerator FadeToNextScene(string sceneName)
    {
        fadeObject.GetComponent<Fade>().ToggleFade(false, sceneFadeDuration);
        // Waits an extra 0.1 s past the fade duration so the fade has finished before the scene
        // loads.
        yield return new WaitForSeconds(sceneFadeDuration + 0.1f);
        SceneManager.LoadScene(sceneName);
    }

    public void DisableButtonInput()
    {
        inputModule.enabled = false;
    }
}
