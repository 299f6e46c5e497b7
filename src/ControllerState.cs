public enum ControllerState
{
    Idle,
    Move,
    Pickup,
    Drop
}
