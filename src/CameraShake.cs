/*
 * Shakes this object's transform by jittering it around a rest position for a set time, then
 * restores it. Shake restarts the coroutine after putting the rest position back, so the new
 * shake, which captures its own rest position, does not center on a displaced spot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public static CameraShake Instance { get; private set; }

    [SerializeField] private float radius;
    [SerializeField] private float maxDuration;

    Vector3 originalPosition;
    Coroutine shakeCorr;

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

    // Start is called before the first frame update
    void Start()
    {
        originalPosition = transform.position;
    }

    public void Shake()
    {
        if (shakeCorr != null)
        {
            StopCoroutine(shakeCorr);
            transform.position = originalPosition;
        }

        shakeCorr = StartCoroutine(CamShake());
    }

    /// <summary>
    /// Restores the stored rest position without stopping a running shake.
    /// </summary>
    public void ResetCamera()
    {
        transform.position = originalPosition;
    }

    IEnumerator CamShake()
    {
        originalPosition = transform.position;
        float timer = maxDuration;

        while (timer > 0)
        {
            // Picks a fresh offset each frame within a square of half-width radius; timing uses
            // deltaTime, so the shake lasts about maxDuration seconds.
            float x = originalPosition.x + Random.Range(-radius, radius);
            float y = originalPosition.y + Random.Range(-radius, radius);

            transform.position = new Vector3(x, y, Camera.main.transform.position.z);

            timer -= Time.deltaTime;

            yield return null;
        }

        transform.position = originalPosition;
        shakeCorr = null;
    }
}
