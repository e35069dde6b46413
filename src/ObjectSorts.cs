/// <summary>
/// Kind of building part; PreviewObject and Building place each kind by its own rules.
/// </summary>
public enum ObjectSorts
{
	foundation,
	defense,
	bridge,
	roof,
	wall,
	ladder,
	hoist,
	hoist_area,
	fence,
	decoration,
	column,
	normal
}
