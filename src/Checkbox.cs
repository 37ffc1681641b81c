/*
 * Holds a checked state and sets the matching sprite on the Image once at start. The state is
 * copied into the animator's "Checked" bool at start and on every set or toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class Checkbox : MonoBehaviour
{
    [SerializeField] Animator anim;
    [SerializeField] bool isChecked;
    [SerializeField] Sprite checkedImage;
    [SerializeField] Sprite uncheckedImage;

    private void Start()
    {
        if (isChecked)
        {
            gameObject.GetComponent<Image>().sprite = checkedImage;
        }
        else
        {
            gameObject.GetComponent<Image>().sprite = uncheckedImage;
        }

        anim.SetBool("Checked", isChecked);
    }

    public bool GetIsChecked()
    {
        return isChecked;
    }

    public void SetIsChecked(bool val)
    {
        isChecked = val;
        anim.SetBool("Checked", isChecked);
    }

    public void ToggleIsChecked()
    {
        isChecked = !isChecked;
        anim.SetBool("Checked", isChecked);
    }
}
