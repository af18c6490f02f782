/// <summary>
/// The three kinds of liquid: water conducts current, flammable liquid catches fire, slippery
/// liquid makes people slip.
/// </summary>
public enum LiquidType
{
	WATER,
	FLAMMABLE,
	SLIPPERY
}
