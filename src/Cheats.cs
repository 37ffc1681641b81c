/*
 * Adds a keyboard shortcut that steps the player and main camera through checkpoints: Shift with =
 * goes forward and Shift with - goes back. Index -1 stands for startingPosition and index
 * checkpoints.Length for endingPosition, and only those two ends also switch the camera zone and
 * recalibrate the camera. Start sorts the checkpoints by checkpointNum. Update keeps the index in
 * step with the active checkpoint while it lies inside the array.
 */
using UnityEngine;

public class Cheats : MonoBehaviour
{
    #region singleton
    public static Cheats Instance { get; private set; }
    private void Awake()
    {
        // A second instance removes only this component, not its GameObject.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
    }
    #endregion


    private Checkpoint[] checkpoints;
    /// <summary>
    /// Starts at -1, which means the player is at startingPosition.
    /// </summary>
    private int checkpointIndex = -1;

    [SerializeField] private Vector3 startingPosition;
    [SerializeField] private Vector3 endingPosition;
    [SerializeField] private CameraZone zone1;
    [SerializeField] private CameraZone zone2;

    // Start is called before the first frame update
    void Start()
    {
        // ToArray takes a snapshot, so checkpoints added to the static list after Start are not
        // included.
        checkpoints = Checkpoint.checkpoints.ToArray();

        // For each slot i, searches the remaining slots for checkpointNum i and swaps it in; e.g.
        // numbers [2,0,1] become [0,2,1] at i=0 and then [0,1,2] at i=1. If no number matches, the
        // slot keeps whatever it held.
        for(int i = 0; i < checkpoints.Length; i++)
        {
            Checkpoint temp = checkpoints[i];

            for(int j = i; j < checkpoints.Length; j++)
            {
                if (checkpoints[j].checkpointNum == i)
                {
                    checkpoints[i] = checkpoints[j];
                    checkpoints[j] = temp;
                    break;
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Syncing is skipped at -1 and Length, so the start and end positions are not overwritten;
        // if several checkpoints are flagged current, the last one wins.
        if (checkpointIndex >= 0 && checkpointIndex <= checkpoints.Length-1)
        {
            for (int i = 0; i < checkpoints.Length; i++)
            {
                if (checkpoints[i].currentCheckpoint)
                {
                    checkpointIndex = i;
                }
            }
        }


        // Keyboard.current is null when no keyboard is present, so this check comes first.
        if(UnityEngine.InputSystem.Keyboard.current != null && (UnityEngine.InputSystem.Keyboard.current.leftShiftKey.isPressed || UnityEngine.InputSystem.Keyboard.current.rightShiftKey.isPressed))
        {
            if (UnityEngine.InputSystem.Keyboard.current.equalsKey.wasPressedThisFrame)
            {
                checkpointIndex++;

                if (checkpointIndex > checkpoints.Length - 1)
                {
                    // The index reaches Length + 1 only when already at the end position; it is
                    // clamped back and nothing moves. E.g. with 3 checkpoints, index 3 becomes 4
                    // and is reset to 3.
                    if(checkpointIndex == checkpoints.Length + 1)
                    {
                        checkpointIndex = checkpoints.Length;
                        return;
                    }

                    // First step past the last checkpoint: teleport to the end position and hand
                    // the camera to zone2.
                    checkpointIndex = checkpoints.Length;
                    Player.Instance.transform.position = endingPosition;
                    CameraBounds.Instance.currCamZone = zone2;
                    Camera.main.transform.position = new Vector3(endingPosition.x, endingPosition.y, -10f);
                    CameraBehavior2.Instance.RecalibrateCameraPosition(endingPosition);
                    return;

                }

                Vector3 pos = checkpoints[checkpointIndex].transform.position;
                Player.Instance.transform.position = pos;
                Camera.main.transform.position = new Vector3(pos.x, pos.y, -10f);
                

            }
            else if (UnityEngine.InputSystem.Keyboard.current.minusKey.wasPressedThisFrame)
            {
                checkpointIndex--;

                if (checkpointIndex < 0)
                {
                    // Mirror of the forward case: -2 means already at the start, so it is clamped
                    // back with no move.
                    if (checkpointIndex == -2)
                    {
                        checkpointIndex = -1;
                        return;
                    }

                    checkpointIndex = -1;
                    Player.Instance.transform.position = startingPosition;
                    CameraBounds.Instance.currCamZone = zone1;
                    Camera.main.transform.position = new Vector3(startingPosition.x, startingPosition.y, -10f);
                    CameraBehavior2.Instance.RecalibrateCameraPosition(startingPosition);

                    return;

                }

                Vector3 pos = checkpoints[checkpointIndex].transform.position;
                Player.Instance.transform.position = pos;
                Camera.main.transform.position = new Vector3(pos.x, pos.y, -10f);
            }

            // Runs on every frame Shift is held, except frames that returned early at either end.
            Player.Instance.playerIsHit = false;
        }
    }
}
