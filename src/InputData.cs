using System;
using System.Collections.Generic;

/// <summary>
/// The key bindings stored with a profile's options: the action names[i] is bound to keys[i], a
/// KeyCode kept as its int value.
/// </summary>
[Serializable]
public class InputData
{
	public List<string> names = new List<string>();
	public List<int> keys = new List<int>();
}
