using UnityEngine;

/// <summary>
/// An item the player can carry.
/// </summary>
public class PickupItem : MonoBehaviour
{
    /// <summary>
    /// Held at point as its child, so it goes wherever point goes.
    /// </summary>
    public void GetPickedUp(Transform point)
    {
        transform.SetParent(point);
        transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Let go where it is, keeping its place in the world.
    /// </summary>
    public void GetDropped()
    {
        transform.SetParent(null);
    }
}
