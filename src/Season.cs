/// <summary>
/// Shaders read it as an int: Spring 0, Summer 1, Autumn 2, Winter 3.
/// </summary>
public enum Season
{
    Spring,
    Summer,
    Autumn,
    Winter
}
