using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;

public class SwingBehavior : MonoBehaviour
{
    public static SwingBehavior Instance { get; private set; } 

    [SerializeField] private float pullFactor = 1, initialAccelerationFactor = 500, epsilon = 0.01f;
    [Range(0,1)][SerializeField] private float diminishingAccCoefficient = 1;

    private PlayerControl pc;
    private Rigidbody2D playerRb;

    public bool isSwinging { get; private set; }
    private GrapplePoint currentGrapplePoint;
    private float distanceFromPoint, theta, manipulatedAccerlationFactor;

    [SerializeField] private float gravitationalForce = 10, dampingFactor = 1;
    [Range(0, 1)][SerializeField] private float dampingInfluence;
    private bool startedLeft;
    public bool onLeftWhenPeaked;
    private float gravitationalForceLastFrame;
    private float previousAngularVel;
    private float timer;
    private float playerInput;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        pc = Player.Instance.pc;
        playerRb = Player.Instance.GetComponent<Rigidbody2D>();
        manipulatedAccerlationFactor = initialAccelerationFactor;
    }

    private void Update()
    {
        if (isSwinging)
        {
            float previousTheta = theta;

            Swing();
            Pull();
            Gravity();

            Debug.Log(theta);
            
            if (((0.017453292f * theta - 0.017453292f * previousTheta) / Time.deltaTime - previousAngularVel) <= epsilon && manipulatedAccerlationFactor < 50 && Mathf.Approximately(theta, -90))
            {
                manipulatedAccerlationFactor = 1;
                float x = currentGrapplePoint.transform.position.x + Mathf.Cos(-1.57079633f) * distanceFromPoint;
                float y = currentGrapplePoint.transform.position.y + Mathf.Sin(-1.57079633f) * distanceFromPoint;
                Player.Instance.transform.position = new Vector2(x, y);
            }
        }
    }

    private bool OnLeft()
    {
        if (Player.Instance.transform.position.x < currentGrapplePoint.transform.position.x) return true;
        return false;
    }

    public void EnterSwingState(Transform grapplePointCenter)
    {
        isSwinging = true;
        Player.Instance.pc.Main.Movement.Disable();
        Player.Instance.pc.Main.Swing.Enable();
        Player.Instance.pc.Main.Pull.Enable();

        currentGrapplePoint = grapplePointCenter.GetComponent<GrapplePoint>();

        float maxDist = currentGrapplePoint.GetRadius();
        float minDist = currentGrapplePoint.GetMinDistance();

        playerRb.velocity = Vector2.zero;

        Vector2 direction = Player.Instance.transform.position - grapplePointCenter.position;
        float magnitude = direction.magnitude;

        if (magnitude > maxDist)
            magnitude = maxDist;
        else if (magnitude < minDist)
            magnitude = minDist;

        direction = direction.normalized * magnitude;
        onLeftWhenPeaked = startedLeft = OnLeft();
        Player.Instance.transform.position = (Vector2)grapplePointCenter.position + direction;

        direction = Player.Instance.transform.position - grapplePointCenter.position;
        distanceFromPoint = direction.magnitude;
        theta = DetermineAngle();
        manipulatedAccerlationFactor = initialAccelerationFactor;
    }


    private float DetermineAngle()
    {
        if (currentGrapplePoint == null)
            return 0;

        Vector2 directionFromCenter = Player.Instance.transform.position - currentGrapplePoint.transform.position;
        return Vector2.SignedAngle(Vector2.right, directionFromCenter);
    }

    private void Gravity()
    {
        if ((onLeftWhenPeaked && !OnLeft()) || (!onLeftWhenPeaked && OnLeft()))
        {
            gravitationalForce -= manipulatedAccerlationFactor * Time.deltaTime + (dampingInfluence / dampingFactor);
        }
        else
        {
            gravitationalForce += manipulatedAccerlationFactor * Time.deltaTime;
        }

        if (Mathf.Sign(gravitationalForce) != Mathf.Sign(gravitationalForceLastFrame))
        {
            if (OnLeft())
                onLeftWhenPeaked = true;
            else
                onLeftWhenPeaked = false;

            manipulatedAccerlationFactor /= 1 + diminishingAccCoefficient;
        }

        if (onLeftWhenPeaked)
            theta += gravitationalForce * Time.deltaTime;
        else
            theta -= gravitationalForce * Time.deltaTime;

        float x = currentGrapplePoint.transform.position.x + Mathf.Cos(theta * 0.017453292f) * distanceFromPoint;
        float y = currentGrapplePoint.transform.position.y + Mathf.Sin(theta * 0.017453292f) * distanceFromPoint;
        Player.Instance.transform.position = new Vector2(x, y);

        gravitationalForceLastFrame = gravitationalForce;
    }

    private void Swing()
    {
        float input = pc.Main.Swing.ReadValue<float>();

        if (pc.Main.Swing.WasPerformedThisFrame())
        {
            playerInput += 100;
        }
    }

    private void Pull()
    {
        float pull = pc.Main.Pull.ReadValue<float>();
        distanceFromPoint += pull * (pullFactor * Time.deltaTime);

        float maxDist = currentGrapplePoint.GetRadius();
        float minDist = currentGrapplePoint.GetMinDistance();

        if (distanceFromPoint > maxDist)
            distanceFromPoint = maxDist;
        else if (distanceFromPoint < minDist)
            distanceFromPoint = minDist;
    }
}
