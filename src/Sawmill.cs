/// <summary>
/// Saws one log into four wood.
/// </summary>
public class Sawmill : WorkStation
{
}
