/// <summary>
/// What a targeted skill may be cast on. MCSelf and MCTarget mark the mind control skills.
/// </summary>
public enum TargetType
{
	Both,
	Item,
	Enemy,
	MCSelf,
	MCTarget
}
