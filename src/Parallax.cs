/*
 * Each physics step, moves every background against the camera's displacement since the last step,
 * scaled per axis by its parallaxFactors entry, which must exist for each background index.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
    private Vector2 camLastPos;
    [SerializeField]
    private GameObject[] backgrounds;
    [SerializeField]
    private Vector2[] parallaxFactors;

    // Start is called before the first frame update
    void Start()
    {
        camLastPos = Camera.main.transform.position;
    }

    void FixedUpdate()
    {
        Vector2 camDisplacement = (Vector2)Camera.main.transform.position - camLastPos;
        camLastPos = Camera.main.transform.position;
        for(int i = 0; i < backgrounds.Length; i++)
        {
            // For example, a camera move of 2 right with factor x 0.5 and a step of 0.02 shifts
            // the background 0.02 left.
            backgrounds[i].transform.position -= new Vector3(camDisplacement.x * parallaxFactors[i].x * Time.fixedDeltaTime, camDisplacement.y * parallaxFactors[i].y * Time.fixedDeltaTime);
        }
    }
}
