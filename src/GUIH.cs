using UnityEngine;

/// <summary>
/// GUI helpers: labels drawn over a shadow of themselves so they read on any background.
/// </summary>
public static class GUIH
{
	/// <summary>
	/// A shadowed label in the skin's label style, placed by GUILayout.
	/// </summary>
	public static void LabelShd(string text){
		LabelShd(text, GUI.skin.label);
	}
	
	/// <summary>
	/// A shadowed label placed by GUILayout. The black shadow takes the layout slot and the label
	/// is drawn over it one pixel up and to the left.
	/// </summary>
	public static void LabelShd(string text, GUIStyle style){
		GUILayout.Label(text, Shadow(style));
		Rect r = GUILayoutUtility.GetLastRect();
		r.x -= 1;
		r.y -= 1;
		GUI.Label(r, text, style);
	}
	
	/// <summary>
	/// A label at rect over its black shadow, one pixel down and to the right.
	/// </summary>
	public static void LabelShd(Rect rect, string text, GUIStyle style){
		GUI.Label(new Rect(rect.x + 1, rect.y + 1, rect.width, rect.height), text, Shadow(style));
		GUI.Label(rect, text, style);
	}
	
	/// <summary>
	/// A label at rect in color over its shadow in shadowColor, moved by offset. GUI.color is
	/// restored afterwards.
	/// </summary>
	public static void LabelShd(Rect rect, string text, Color color, Color shadowColor, Vector2 offset){
		Color old = GUI.color;
		GUI.color = shadowColor;
		GUI.Label(new Rect(rect.x + offset.x, rect.y + offset.y, rect.width, rect.height), text);
		GUI.color = color;
		GUI.Label(rect, text);
		GUI.color = old;
	}
	
	/// <summary>
	/// A copy of style with black text, for the shadow; GUI.color still tints it, so it fades with
	/// the label.
	/// </summary>
	static GUIStyle Shadow(GUIStyle style){
		GUIStyle shadow = new GUIStyle(style);
		shadow.normal.textColor = Color.black;
		return shadow;
	}
}
