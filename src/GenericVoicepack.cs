using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shared cries everybody makes (panic, wonder, hits, falls, burning, electrocution, choking),
/// kept apart by the gender of the voice.
/// </summary>
[System.Serializable]
public class GenericVoicepack : ScriptableObject
{
	[System.Serializable]
	public class GenericVoices
	{
		public GenericVoiceType type;
		public Gender gender;
		public List<VoiceLine> lines = new List<VoiceLine>();
	}

	public List<GenericVoices> Voices = new List<GenericVoices>();

	/// <summary>
	/// Picks a random line of the type in the given gender's voice. Without such lines, or for no
	/// gender, any voice's lines of the type do; returns null when there are none at all.
	/// </summary>
	public VoiceLine GetVoice(GenericVoiceType type, Gender gender)
	{
		List<VoiceLine> own = new List<VoiceLine>();
		List<VoiceLine> any = new List<VoiceLine>();
		foreach (GenericVoices v in this.Voices)
		{
			if (v.type != type)
			{
				continue;
			}
			any.AddRange(v.lines);
			if (v.gender == gender)
			{
				own.AddRange(v.lines);
			}
		}
		List<VoiceLine> from = own.Count > 0 ? own : any;
		if (from.Count > 0)
		{
			return from[UnityEngine.Random.Range(0, from.Count)];
		}
		return null;
	}
}
