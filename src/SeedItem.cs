using UnityEngine;

/// <summary>
/// A seed whose season ShaderManager hands to the shaders, within Radius of its position.
/// </summary>
public class SeedItem : MonoBehaviour
{
    public float  Radius = 1f;
    public Season SeedSeason;
    public Color  EdgeColor = Color.white;
}
