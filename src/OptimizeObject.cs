/*
 * Enables or disables the listed components according to whether any camera drew this object's
 * renderer. OnWillRenderObject sets a flag during rendering. In the next frame LateUpdate compares
 * that flag with the last state, switches the components on any change, then clears the flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;



public class OptimizeObject : MonoBehaviour

{
	Renderer r;
	bool visible = false;			
	bool beingRendered = false;

	
	public bool IncludeChildren = false;
	public List<Component> DisableOnCull = new List<Component>();	
	
	void Start()
	{
		if (!gameObject.renderer)
		{
		    Debug.Log("[EnemyOptimizing.cs] No renderer found, destroying myself. " +gameObject.name);	   
				Destroy(this);
	        }
		r = gameObject.renderer;
		if (r)
		{
			if (!r.isVisible)
			{
				Disable();
			}
			else
			{
				Enable();
			}
		}
    }
    void LateUpdate()
	{
		if (beingRendered != visible)
		{
			if (beingRendered)
			{
				Enable();
			}
		    else
		    {
				Disable();
			}
		}

		beingRendered = false;
    }

    void OnWillRenderObject()

    {

        beingRendered = true;

    }
	
	void Enable()
	{
		if (beingRendered)
		{
			visible = true;
			if (DisableOnCull.Count > 0)
				foreach (Component c in DisableOnCull)
				{
					// Reflection lets any component type that exposes an enabled property be
					// listed here.
					PropertyInfo p = c.GetType().GetProperty("enabled");
					p.SetValue(c, true, null);
				}
		}
	}
	void Disable()
	{    
		if (!beingRendered)
		{
			visible = false;
			if (DisableOnCull.Count > 0)
				foreach(Component c in DisableOnCull)
				{
					PropertyInfo p = c.GetType().GetProperty("enabled");
					p.SetValue(c, false, null);
				}		
		}
    }
	
}
