using UnityEngine;

public class PlayerHuskAnimationEvents : MonoBehaviour
{
    private float audioDropoff_ = 1.0f;
    [SerializeField]
    private float audioDropoffAmount;

    public void PlayFootstepSound()
    {
        // Random.Range on ints excludes the maximum, so this picks Footstep1 to Footstep4.
        AudioManager.Instance.PlaySoundAt("Footstep" + Random.Range(1, 5), gameObject.transform.position, AudioRolloffMode.Linear, 1.0f, audioDropoff_);
        // Value passed per step shrinks each call and never resets, e.g. amount 2 gives 1, 0.5,
        // 0.25.
        audioDropoff_ /= audioDropoffAmount;    //This is a fix to a bug with audio echoing too loudly
    }
}
