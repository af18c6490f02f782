using System;

/// <summary>
/// Saved state bits of an item, combined with | and tested with &amp;.
/// </summary>
[Flags]
public enum ItemStates
{
	ENABLED = 1,
	INVENTORY = 2
}
