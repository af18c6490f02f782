/*
 * Base component whose overridable hooks do nothing by default: slice results are ignored and
 * cloneAlternate returns false.
 */
using System.Collections.Generic;
using DecalSystem.Runtime;
using UnityEngine;

public abstract class AbstractSliceHandler : MonoBehaviour
{
    public virtual void handleSlice(GameObject[] results)
    {
    }    
	
	public virtual bool cloneAlternate(Dictionary<string,bool> hierarchyPresence)
	{
		return false;
	}
	
	
}
