/*
 * Floating label that fades and drifts on each Draw call; Draw returns false once its alpha drops
 * below zero.
 */
using UnityEngine;


public class LogText
{
	public string text;
	
	public Vector2 pos = Vector2.zero;
	public Color col = Color.white;
	

	public bool Draw(float delta, Vector2 dir)
	{
		col -= Color.white * delta*0.5f;
		GUI.color = col;
		
		pos += dir*delta*10;
      
		GUI.Label(new Rect(pos.x, pos.y, 100, 25), text);
		GUI.color = Color.white;
		
		if(col.a < 0)
		{
			
			return false;
		}
		return true;
	}
}
