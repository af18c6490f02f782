/// <summary>
/// How a skill is cast: on the targeted object, around the player, on the player, or never cast
/// (always on).
/// </summary>
public enum SkillType
{
	Target,
	Area,
	Self,
	Passive
}
