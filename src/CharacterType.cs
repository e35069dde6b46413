/// <summary>
/// Cast to int and compared with the skin, where 0 is the woman and 1 the man.
/// </summary>
public enum CharacterType
{
	Woman,
	Man,
	Unisex
}
