/// <summary>
/// Crafting tab an item is listed under.
/// </summary>
public enum ItemClass
{
	Components,
	Tools,
	Build,
	Equipment
}
