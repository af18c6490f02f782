/// <summary>
/// Preset graphics level. Low=0 up to Mental=3, the same numbers as the 0..3 quality sliders, so
/// the preset is cast to and from int and compared with >=.
/// </summary>
public enum GraphicQuality
{
	Low,
	Medium,
	High,
	Mental
}
