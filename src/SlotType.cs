/// <summary>
/// Equipment slot of an item. None comes first: stackables carry no type and read as plain.
/// </summary>
public enum SlotType
{
	None,
	Cell,
	Head,
	Body,
	Legs
}
