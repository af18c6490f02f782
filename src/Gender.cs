/// <summary>
/// A character's gender; its number is also the animator's "Gender" parameter.
/// </summary>
public enum Gender
{
	None,
	Male
}
