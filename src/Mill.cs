/// <summary>
/// Grinds one seed into flour.
/// </summary>
public class Mill : WorkStation
{
}
