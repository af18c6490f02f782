/*
 * Records and restores the state of a legacy Animation clip for saving. AnimationSave tracks the
 * default clip's name, time and speed, and plays it alternately forward and backward. SaveObj
 * copies that state into an AnimData, and LoadObj copies it back. AnimData serializes itself by
 * writing every public field under its own name and reading entries back by matching names.
 * AllocateID derives each instance's id from its position and resolves clashes with other
 * registered AnimationSave objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using System.Linq;
using System.Runtime.Serialization;

[System.Serializable]
public class AnimData : System.Runtime.Serialization.ISerializable {
	public int id;
	
	public string clipName = string.Empty;
	public bool clipFwd = true;
	public bool playing;	
	public float clipTime;
	public float clipSpeed;
	
	public AnimData()
	{
	}
	
    /// <summary>
    /// Entries with no matching public field are skipped, and fields with no entry keep their
    /// defaults.
    /// </summary>
    public AnimData(SerializationInfo info, StreamingContext ctxt)
    {
		List<FieldInfo> fieldinfolist = GetType().GetFields().ToList();

		foreach (SerializationEntry entry in info)
		{
			FieldInfo field = fieldinfolist.Find(o=>o.Name == entry.Name);
			if (field != null)
			{
				field.SetValue(this, entry.Value);	
			}
		}

	}
	
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        // Use the AddValue method to specify serialized values.
		FieldInfo[] fields = GetType().GetFields();
		
		foreach (FieldInfo f in fields)
		{
			info.AddValue(f.Name, f.GetValue(this));	
		}

    }
}

public class AnimationSave : MonoBehaviour {
	private Animation animator;
	public int id;

	// These are used if the animation is attached to something that needs saving
	public bool playing;
	public string clipName = string.Empty;
	public bool clipFwd = true;
	public float clipTime;
	public float clipSpeed = 1;
	
	public AnimData data = new AnimData();
	

	
	// Use this for initialization
	void Start () {
		animator = GetComponent<Animation>();

		clipName = animation.clip.name;
		clipTime = animation[animation.clip.name].time;
		clipSpeed = animation[animation.clip.name].speed;

		// Autoplay is taken over so the first playback goes through Play and sets clipFwd.
		if (animator.playAutomatically)
		{
			animator.playAutomatically = false;
			animator.Stop();
			Play ();
		}
		
		AllocateID();
	}	
	
	void Update()
	{
		clipName = animation.clip.name;
		clipTime = animation[animation.clip.name].time;
		clipSpeed = animation[animation.clip.name].speed;
	}
	
	#region Saving / Loading individual objects
	
	public void Play()
	{     
		Debug.Log("Start Animation");		
		// Calls made while the clip is still playing are ignored.
		if (animator && !animator.isPlaying)
		{
			// clipFwd names the direction of the next play: forward runs at speed 1 from time 0
			// and leaves clipFwd false, while backward runs at speed -1 from the clip's length and
			// leaves it true.
			if (clipFwd)
			{
	           clipFwd = false;
				
				animation[animation.clip.name].speed = 1.0f;
				animation[animation.clip.name].time = 0.0f;	
				animation.Play(animation.clip.name);	
			}
			else
			{
				clipFwd = true;								
				
				animation[animation.clip.name].speed = -1.0f;				
				animation[animation.clip.name].time = animation[animation.clip.name].length;
				animation.Play(animation.clip.name);			
			}    
			
			clipName = animation.clip.name;
			clipTime = animation[animation.clip.name].time;
			clipSpeed = animation[animation.clip.name].speed;
		}	
	}
	
	public void SetupAnim()
	{
		StartCoroutine(SetupAnimSeq());		
	}
	
	IEnumerator SetupAnimSeq()
	{
		// Playing from the end for one frame and then stopping leaves the object posed at the
		// clip's last frame.
		animation[animation.clip.name].time = animation[animation.clip.name].length;		
		animation.Play(animation.clip.name);	
		yield return new WaitForEndOfFrame();
		animation.Stop();

	}
	
	public  AnimData SaveObj()
	{
		if (animation && animation.clip)
		{	
			data.id = id;	
			data.clipName = animation.clip.name;
			data.clipFwd = clipFwd;
			data.clipTime = animation[animation.clip.name].time;
			data.clipSpeed = animation[animation.clip.name].speed;
			data.playing = animation.IsPlaying(animation.clip.name);
		}	
		return data;
	}

	public void LoadObj(AnimData dat)
	{
		if (animation && animation.GetClip(dat.clipName))
		{
			clipFwd = dat.clipFwd;
			animation[dat.clipName].time = dat.clipTime;
			animation[dat.clipName].speed = dat.clipSpeed;	
			animation.Stop();
			// clipFwd false means the last play went forward, so the object is put back in its end
			// pose.
			if (!clipFwd)
			{
				SetupAnim();
			}
		}		
	}
	#endregion

	#region ID Generation		
	public void AllocateID(bool instantiated = false)
	{
        // Position is shifted by 500 on each axis before being turned into an id.
        Vector3 pos = transform.position + Vector3.one * 500;
        id = SaveID.PositionID(pos);
        
		AnimationSave clash = MainGame.Get.saves.Animations.Find (o=>o.id == id && o != this);

        int tracker = 0;
        if (clash)
        {
            // Up to 50 rounds: while another registered object shares clash's id, the one whose
            // name hash is greater or equal takes id+1, otherwise the other becomes clash. For
            // example, if both hold 7 and clash's hash is larger, clash moves to 8 and the check
            // repeats for 8.
            while (50 > tracker && MainGame.Get.saves.Animations.Exists(o => o && o.id == clash.id && o != clash))
            {
				AnimationSave other = MainGame.Get.saves.Animations.Find(o => o.id == clash.id && o != clash);
				
        		if ((clash.name.GetHashCode() >= other.name.GetHashCode()))
                    clash.id++;				
        		else
                    clash = other;
		
				tracker++;    
			}
        }
        
        // After 50 rounds a clash may remain; it is only logged.
        if (50 <= tracker)
        {
            Debug.LogError("Error Generating ID >.< " + gameObject.name + " " + id);
        }	
	}

	#endregion
}
