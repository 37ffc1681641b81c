/*
 * Runs a gem pickup. Touching the player makes the gem trail behind them. Once the player stands
 * on ground tagged SafeGround without being hit, a delay, a scale tween and a flash play before
 * the gem reports one through OnCollected and destroys itself. Each instance adds one to the
 * level's gem count in Start, and a respawn returns an uncollected gem to its starting spot with
 * its collider and bobbing back on.
 */
using System.Collections;
using UnityEngine;

public class Collectible : MonoBehaviour
{
    [SerializeField] private GameObject gemParticles;

    
    [SerializeField] private float delayBeforeCollection;

    [Header("Following Variables")]
    [SerializeField] private float minSpeed;
    [SerializeField] private float maxSpeed;
    [SerializeField] private float smoothTime;
    [SerializeField] private float offsetFromPlayer;
    private Vector2 currVel;
    private bool enableFollowing;
    private Vector2 initialPosition;
    /// <summary>
    /// Holds the pending delay coroutine; while it is set, no second delay starts.
    /// </summary>
    private Coroutine corr;


    [Header("Tweening Variables")]
    [SerializeField] private AnimationCurve tweenScaleX;
    [SerializeField] private AnimationCurve tweenScaleY;
    [SerializeField] private float tweenTime;
    [SerializeField] private Material standardMat;
    [SerializeField] private Material whiteMat;

    public delegate void Collected(int amount);
    public static event Collected OnCollected;


    private void OnEnable()
    {
        PlayerDeath.OnRespawn += ReturnCollectible;
    }

    private void OnDisable()
    {
        PlayerDeath.OnRespawn -= ReturnCollectible;
    }

    private void OnDestroy()
    {
        PlayerDeath.OnRespawn -= ReturnCollectible;
    }

    private void Start()
    {
        StoredValues.levelGems++;

        initialPosition = transform.position;
    }

    private void Update()
    {
        if (enableFollowing)
        {
            Vector2 currPos = transform.position;
            Vector2 stopPos = StoppingPosition();

            // The speed cap grows linearly with distance up to 5 units; for example with minSpeed
            // 2 and maxSpeed 8, a gem 2.5 units away may move at most 5 units per second, and one
            // 5 or more away may move 8.
            float speedToUse = MapValue(Mathf.Clamp(Vector2.Distance(currPos, stopPos), 0, 5), 0, 5, minSpeed, maxSpeed);

            transform.position = Vector2.SmoothDamp(currPos, stopPos, ref currVel, smoothTime, speedToUse);

            if (Player.Instance.Grounded() && !Player.Instance.playerIsHit)
            {
                foreach (Collider2D item in Player.Instance.GetContactsList())
                {
                    if (item.gameObject.CompareTag("SafeGround") && corr == null)
                    {
                        corr = StartCoroutine(DelayBeforeCollect());
                    }
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            AudioManager.Instance.PlaySoundAt("GemGet", Camera.main.transform.position, AudioRolloffMode.Logarithmic, 0.0f, 1);

            enableFollowing = true;
            // Disabling the trigger stops repeated pickups while the gem follows.
            GetComponent<Collider2D>().enabled = false;
            GetComponent<Bob>().ToggleBobbing(false);
        }
    }

    private void CollectAndDespawn()
    {
        var gemparticles = Instantiate(gemParticles);
        gemparticles.transform.position = transform.position;
        Destroy(gemparticles, 1);

        AudioManager.Instance.PlaySoundAt("GemCollected", Camera.main.transform.position, AudioRolloffMode.Logarithmic, 0.0f, 1);

        if (OnCollected != null)
            OnCollected(1);
        Destroy(gameObject);
    }

    /// <summary>
    /// Picks a point offsetFromPlayer away from the player, up and behind them along a 45-degree
    /// diagonal: up-right when they face left, up-left otherwise.
    /// </summary>
    private Vector2 StoppingPosition()
    {
        Vector2 pos = Vector2.zero;

        if (PlayerArt.Instance.IsFacingLeft())
            pos = (Vector2)Player.Instance.transform.position + Vector2.one.normalized * offsetFromPlayer;
        else
            pos = (Vector2)Player.Instance.transform.position + (Vector2.left + Vector2.up).normalized * offsetFromPlayer;

        return pos;
    }

    private IEnumerator DelayBeforeCollect()
    {
        yield return new WaitForSeconds(delayBeforeCollection);

        // A hit during the wait cancels this attempt; clearing corr below lets Update retry after
        // the player lands safely again.
        if (!Player.Instance.playerIsHit)
        {
            enableFollowing = false;

            StartCoroutine(TweenScale());
            StartCoroutine(WhiteFlash());
            AudioManager.Instance.PlaySoundAt("GemTween", Camera.main.transform.position, AudioRolloffMode.Logarithmic, 0.0f, 1);
        }

        corr = null;
    }

    private void ReturnCollectible()
    {
        enableFollowing = false;
        GetComponent<Collider2D>().enabled = true;
        transform.position = initialPosition;
        GetComponent<Bob>().ToggleBobbing(true);
    }

    private IEnumerator TweenScale()
    {
        float timer = 0;
        while (timer < tweenTime)
        {
            var scaleX = tweenScaleX.Evaluate(timer / tweenTime);
            var scaleY = tweenScaleY.Evaluate(timer / tweenTime);
            transform.localScale = new Vector3(scaleX, scaleY, 1);

            timer += Time.deltaTime;
            yield return null;
        }

        // Applies the curves' final values, since the loop can end before the normalized time
        // reaches exactly 1.
        transform.localScale = new Vector3(tweenScaleX.Evaluate(1), tweenScaleY.Evaluate(1), 1);
        CollectAndDespawn();
    }

    /// <summary>
    /// Linear remap of value from [value_min, value_max] to [a, b]; for example 2.5 in [0, 5]
    /// mapped to [2, 8] gives 5.
    /// </summary>
    private float MapValue(float value, float value_min, float value_max, float a = 0, float b = 1)
    {
        return (b - a) * ((value - value_min) / (value_max - value_min)) + a;
    }

    private IEnumerator WhiteFlash()
    {
        GetComponent<SpriteRenderer>().material = whiteMat;
        yield return new WaitForSeconds(0.1f);
        GetComponent<SpriteRenderer>().material = standardMat;
        yield return new WaitForSeconds(0.1f);
        // Leaves the gem on the white material; nothing here switches it back before
        // CollectAndDespawn destroys the gem.
        GetComponent<SpriteRenderer>().material = whiteMat;
    }
}
