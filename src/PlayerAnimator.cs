/*
 * Each frame, copies the PlayerController's state into the Animator's integer "animation"
 * parameter: Idle 1, Move 2, Pickup 3, Drop 4.
 */
using UnityEngine;

public class PlayerAnimator : MonoBehaviour
{
    const int ANIM_IDLE = 1;
    const int ANIM_MOVE = 2;

    Animator anim;
    PlayerController controller;

    public float TransitionTime = 0.1f;

    /// <summary>
    /// Hashed once, so each SetInteger call skips the string lookup.
    /// </summary>
    int animationHash = Animator.StringToHash("animation");

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
        controller = GetComponent<PlayerController>();
    }

    // Update is called once per frame
    void Update()
    {
        ProcessCurrentState();
    }

    void ProcessCurrentState() {
        // Both components must sit on this GameObject; a state outside these four cases leaves the
        // parameter at its last value.
        switch (controller.PlayerState) {
            
            case ControllerState.Idle: Idle(); break;
            case ControllerState.Move: Move(); break;
            case ControllerState.Pickup: Pickup(); break;
            case ControllerState.Drop: Drop(); break;
        }
    }

    void Idle() {
        anim.SetInteger(animationHash, ANIM_IDLE);
    }

    void Move() {
        anim.SetInteger (animationHash, ANIM_MOVE);
    }

    void Pickup()
    {
        anim.SetInteger(animationHash, 3);
    }

    void Drop()
    {
        anim.SetInteger(animationHash, 4);
    }
}
