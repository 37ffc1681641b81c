/*
 * Drives an Image's fill amount as a count of ticks out of maxFill, stepped, set or read by
 * callers.
 */
using UnityEngine;
using UnityEngine.UI;

public class TickSlider : MonoBehaviour
{
    [SerializeField]
    Image ticks;

    [SerializeField]
    private int maxFill = 10;

    [SerializeField]
    private int currentFill = 10;

    void Start()
    {
        // The float cast avoids integer division, so 7 of 10 gives 0.7 rather than 0.
        ticks.fillAmount = (float)currentFill / maxFill;
    }

    // fills next bar
    public void IncrementTick()
    {
        currentFill++;

        // Clamping to 0..maxFill leaves the bar full or empty when stepped past either end.
        currentFill = Mathf.Clamp(currentFill, 0, maxFill);

        ticks.fillAmount = (float)currentFill / maxFill;
    }

    // empties next bar
    public void DecrementTick()
    {
        currentFill--;

        currentFill = Mathf.Clamp(currentFill, 0, maxFill);

        ticks.fillAmount = (float)currentFill / maxFill;
    }

    // returns value of current fill
    public float GetValue()
    {
        return ticks.fillAmount;
    }

    // sets the value of current fill
    public void SetValue(int val)
    {
        currentFill = Mathf.Clamp(val, 0, maxFill);

        ticks.fillAmount = (float)currentFill / maxFill;
    }
}
