using UnityEngine;
using TMPro;

public class Switcher : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI text;

    [SerializeField]
    string[] options;

    /// current index of options array
    int optionsIndex;

    void Start()
    {
        // optionsIndex defaults to 0, matching this text.
        text.text = options[0];
    }

    /// move option index left
    /// wraparound if gets to 0
    public void OptionLeft()
    {
        optionsIndex--;

        // E.g. with 4 options, left from 0 goes to 3.
        if(optionsIndex < 0)
        {
            optionsIndex = options.Length - 1;
        }

        text.text = options[optionsIndex];
    }

    /// move option index right
    /// wraparound if gets to length - 1
    public void OptionRight()
    {
        optionsIndex++;

        if(optionsIndex > options.Length - 1)
        {
            optionsIndex = 0;
        }

        text.text = options[optionsIndex];
    }

    public int GetIndex()
    {
        return optionsIndex;
    }

    /// move index to specific value
    /// wraparound if out of bounds
    public void SetIndex(int val)
    {
        // Out-of-range values jump to an end rather than wrapping by modulo: with 4 options -3
        // gives 3 and 9 gives 0.
        if(val < 0)
        {
            val = options.Length - 1;
        }
        else if(val > options.Length - 1)
        {
            val = 0;
        }

        optionsIndex = val;
        text.text = options[val];
    }
}
