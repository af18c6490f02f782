/*
 * Switches off parts of this GameObject a single time, in Awake or in Start depending on the awake
 * flag. OLD mode disables the assigned behaviour and any attached renderer. When no behaviour is
 * assigned, OLD mode also passes the GameObject to MyTools.SetActiveRecursively with false. NEW
 * mode sets the enabled property of each listed component to false.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class DisableOnStart : MonoBehaviour
{
    public enum MODE {OLD,NEW}
	public Behaviour behavior;
	[HideInInspector]
	public MODE mode;
    [HideInInspector]
    public bool IncludeChildren;
    /// <summary>
    /// When true the work runs in Awake; otherwise it waits until Start, so only one of the two
    /// methods acts.
    /// </summary>
    public bool awake = true;
    [HideInInspector]
    public List<Component> disableComps = new List<Component>();
	void Awake () {
        if (awake)
        {
            switch (mode)
            {
                case MODE.OLD:
                    if (behavior != null) { behavior.enabled = false; }
                    if (renderer != null) { renderer.enabled = false; }
                    // The object itself is handed off only when no behaviour is set; an assigned
                    // behaviour limits the effect to it and the renderer.
                    if (behavior == null)
                    {
                        MyTools.SetActiveRecursively(transform.gameObject, false);
                    }
                    break;
                case MODE.NEW:
                    if (disableComps.Count > 0)
                    {
                        foreach (Component comp in disableComps)
                        {
                            // Reflection lets one loop reach any component type with an enabled
                            // property, including non-Behaviour types such as Renderer.
                            PropertyInfo pi = comp.GetType().GetProperty("enabled");
                            pi.SetValue(comp, false, null);
                        }
                    }
                    break;
            }
        }
		
	}

    void Start()
    {
        if (!awake)
            switch (mode)
            {
                case MODE.OLD:
                    if (behavior != null) { behavior.enabled = false; }
                    if (renderer != null) { renderer.enabled = false; }
                    if (behavior == null)
                    {
                        MyTools.SetActiveRecursively(transform.gameObject, false);
                    }
                    break;
                case MODE.NEW:
                    if (disableComps.Count > 0)
                    {
                        foreach (Component comp in disableComps)
                        {
                            PropertyInfo pi = comp.GetType().GetProperty("enabled");
                            pi.SetValue(comp, false, null);
                        }
                    }
                    break;
            }

    }
}
