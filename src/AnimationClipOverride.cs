using UnityEngine;

/// <summary>
/// One clip replacement for an AnimatorOverrideController: the clip named clipNamed plays
/// overrideWith instead.
/// </summary>
public class AnimationClipOverride
{
	public AnimationClip overrideWith;
	public string clipNamed;
}
