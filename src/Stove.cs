/// <summary>
/// Bakes one flour into bread.
/// </summary>
public class Stove : WorkStation
{
}
