/*
 * Turns mouse or WASD input into a camera-relative world direction, turns the player to face it,
 * stops forward motion at ledges found by downward rays, adds gravity and moves the
 * CharacterController. Right mouse or Space alternates between picking up a PickupItem found in a
 * sphere ahead and dropping it, then blocks input for PickupTime or DropTime seconds. GetInput
 * writes PlayerState, which PlayerAnimator reads each frame.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Set only by Start and GetInput; it stays Pickup or Drop while animationTimer runs.
    /// </summary>
    public ControllerState PlayerState;
    public bool MovementEnabled = true;
    
    [Header("Movement")]
    public float MoveSpeed = 2f;
    public float Gravity = 10f;
    public float DeadZone = 0.25f;

    public int NumChecks = 3;
    public float EdgeForwardOffset = 0.1f;
    public float EdgeHeightOffset = 0.5f;
    [Header("Edge Check")]
    public bool ShowRays;

    [Header("Animation"), Space(10)]
    public float PickupTime;
    public float DropTime;

    [Header("Pickup"), Space(10)]
    public Transform PickupPoint;
    public float PickupDistance;
    public float PickupHeight;
    public float PickupRadius;

    // Private instance variables
    CharacterController controller;
    Camera cam;
    CameraFollow camFollow;
    Vector3 inputDirection;
    Vector3 playerVelocity;
    /// <summary>
    /// Seconds left before input is read again; it counts down only inside GetInput, so it freezes
    /// while MovementEnabled is false.
    /// </summary>
    float animationTimer;
    GameObject heldItem;

    // On start, gather references to instance variables and reset them
    void Start() {
        PlayerState = ControllerState.Idle;
        controller = GetComponent<CharacterController>();
        cam = Camera.main;
        camFollow = cam.GetComponent<CameraFollow>();
        inputDirection = Vector3.zero;
        playerVelocity = Vector3.zero;
        animationTimer = 0;
    }

    // Every frame, check for input then move in that direction
    private void Update()
    {
        // Only get input if movement functionality is enabled
        if (MovementEnabled)
            GetInput();
        else
            inputDirection = Vector3.zero;

        // Check for edge and stop movement if blocked in direction of travel
        if (CheckEdge())
        {
            // CheckEdge is true when none of the rays ahead hit anything. The local forward part
            // of the input is zeroed and the sideways part kept; since the player faces its input,
            // this usually stops it outright.
            Vector3 localDir = transform.InverseTransformDirection(inputDirection);
            localDir.z *= 0;
            inputDirection = transform.TransformDirection(localDir);
        }

        // Set player velocity
        playerVelocity.x = inputDirection.x * MoveSpeed;
        // Below, a grounded player gets a small fixed downward y each frame instead of an
        // accumulating one, so a fall starts near zero. Example: Gravity 10 at 60 fps gives y =
        // -0.167, a drop of about 0.003 units that frame.
        playerVelocity.z = inputDirection.z * MoveSpeed;

        // Check if on the floor
        if (controller.isGrounded)
            playerVelocity.y = -Gravity * Time.deltaTime;
        else
            playerVelocity.y -= Gravity * Time.deltaTime; // Apply gravity

        // Move character
        controller.Move(playerVelocity * Time.deltaTime);
    }

    // Check for keyboard and mouse input and act accordingly 
    void GetInput()
    {
        // Cleared first so the early return and the pickup branch leave no movement this frame.
        inputDirection = Vector3.zero;

        // If animation is playing, exit early
        if (animationTimer > 0)
        {
            animationTimer -= Time.deltaTime;
            return;
        }

        // Check for pickup input
        if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Space))
        {
            // This branch fires only on the press frame and wins over movement input. If DoPickup
            // finds nothing, heldItem stays null but the Pickup state and timer still run.
            if (heldItem == null)
            {
                PlayerState = ControllerState.Pickup;
                animationTimer = PickupTime;
                DoPickup();
            }
            else
            {
                PlayerState = ControllerState.Drop;
                animationTimer = DropTime;
                DoDrop();
            }
        }
        else if (Input.GetMouseButton(0))
        {
            inputDirection = GetMouseDirection();

            // If a direction was found, ensure player is also facing that direction
            if (inputDirection != Vector3.zero)
            {
                UpdatePlayerFacingDirection();
                PlayerState = ControllerState.Move;
            }
            else
                PlayerState = ControllerState.Idle;

        }
        else if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.D))
        {
            inputDirection = Vector3.zero;

            // W wins over S and A over D; normalizing keeps diagonals at unit length, so W+D goes
            // from length 1.41 to 1.
            if (Input.GetKey(KeyCode.W))
                inputDirection += GetKeyDirection(Vector3.forward);
            else if (Input.GetKey(KeyCode.S))
                inputDirection += GetKeyDirection(Vector3.back);

            if (Input.GetKey(KeyCode.A))
                inputDirection += GetKeyDirection(Vector3.left);
            else if (Input.GetKey(KeyCode.D))
                inputDirection += GetKeyDirection(Vector3.right);

            inputDirection = Vector3.Normalize(inputDirection);
            UpdatePlayerFacingDirection();
            PlayerState = ControllerState.Move;
        }
        else
        {
            PlayerState = ControllerState.Idle;
        }
    }

    /// <summary>
    /// Intersects the mouse ray with a horizontal plane at the player's height and returns the flat
    /// unit direction to that point. Points within DeadZone of the player, or a ray that misses the
    /// plane, give zero, which GetInput treats as Idle.
    /// </summary>
    Vector3 GetMouseDirection() {
        Vector3 direction = Vector3.zero;
        Vector3 playerPos = transform.position;

        Plane playerPlane = new Plane(Vector3.up, playerPos);
        Ray mouseToWorld = cam.ScreenPointToRay(Input.mousePosition);

        if (playerPlane.Raycast(mouseToWorld, out float raycastDistance))
        {
            Vector3 mouseWorldPos = mouseToWorld.GetPoint(raycastDistance);
            Vector3 mouseWorldFlat = new Vector3(mouseWorldPos.x, playerPos.y, mouseWorldPos.z);
            direction += (mouseWorldFlat - playerPos);
        }

        if (direction.magnitude < DeadZone)
            return Vector3.zero;

        return Vector3.Normalize(direction);
    }

    /// <summary>
    /// Rotates the key direction about world up by minus the camera's RotationAngle in degrees, so
    /// keys move relative to the camera's heading.
    /// </summary>
    Vector3 GetKeyDirection(Vector3 moveDirection) {
        return Quaternion.AngleAxis(-camFollow.RotationAngle, Vector3.up) * moveDirection;
    }

    // Check for cube or ledge in front of the player
    // to prevent player from walking off edges.
    bool CheckEdge()
    {
        // Cast rays in direction of travel and return nothing if any are unblocked
        for (int i = 1; i <= NumChecks; i++)
        {
            // Rays start EdgeHeightOffset above the player at EdgeForwardOffset steps ahead (0.1,
            // 0.2, 0.3 by default) and have no length limit; one hit means ground ahead. With
            // NumChecks 0 the loop is skipped and an edge is reported.
            Vector3 offset = transform.forward * EdgeForwardOffset * i;
            Vector3 upOffset = Vector3.up * EdgeHeightOffset;

            Vector3 origin = transform.position + offset + upOffset;
            Ray ray = new Ray(origin, Vector3.down);

            if (Physics.Raycast(ray))
            {
                if (ShowRays)
                    Debug.DrawRay(ray.origin, ray.direction, Color.green);
                return false;
            }
            else if (ShowRays)
            {
                Debug.DrawRay(ray.origin, ray.direction, Color.red);
            }
        }

        return true;
    }

    void DoPickup() {
        // The offset is local, so TransformPoint puts the sphere ahead of and above the player.
        // The first collider with a PickupItem, in OverlapSphere's order, is taken.
        Vector3 pickupOffset = (Vector3.forward * PickupDistance) + (Vector3.up * PickupHeight);

        foreach (Collider hitCollider in Physics.OverlapSphere(transform.TransformPoint(pickupOffset), PickupRadius)) {
            PickupItem item = hitCollider.GetComponent<PickupItem>();
            if (item != null) {
                item.GetPickedUp(PickupPoint);
                heldItem = hitCollider.gameObject;
                return;
            }
        }
    }

    void DoDrop() {
        heldItem.GetComponent<PickupItem>().GetDropped();
        heldItem = null;
    }

    // Align transform.forward with input direction
    void UpdatePlayerFacingDirection() {
        transform.forward = inputDirection;
    }

    void OnControllerColliderHit(ControllerColliderHit hit) {
        // DontRequireReceiver lets objects without an OnPlayerControllerHit method be hit without
        // error.
        hit.gameObject.SendMessage("OnPlayerControllerHit", hit, SendMessageOptions.DontRequireReceiver);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0, 0, 0.5f);

        // Shows the same sphere DoPickup tests, only while the Pickup state lasts.
        if (PlayerState == ControllerState.Pickup)
        {
            Vector3 pickupOffset = (Vector3.forward * PickupDistance) + (Vector3.up * PickupHeight);
            Gizmos.DrawSphere(transform.TransformPoint(pickupOffset), PickupRadius);
        }
    }
}
