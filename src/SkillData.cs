using System;
using System.Collections.Generic;

/// <summary>
/// The skill editor's state in a save: the unspent skill points and one SkillInfo per skill in
/// use.
/// </summary>
[Serializable]
public class SkillData
{
	public int skillpoints;
	public List<SkillInfo> skills = new List<SkillInfo>();
}
