/// <summary>
/// The kinds of generic voice lines shared by every character, picked by type and gender.
/// </summary>
public enum GenericVoiceType
{
	Panic,
	Wonder,
	Hit,
	Fall,
	Burn,
	Electrify,
	Choke
}
