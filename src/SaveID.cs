using System.Collections.Generic;
using UnityEngine;


[ExecuteInEditMode]
public class SaveID : MonoBehaviour
{
	public int ID = 0;

	public List<Item> references = new List<Item>();

	/// <summary>
	/// The product of the shifted position's axes, wrapped into int range, so that far objects get
	/// distinct IDs; a product within int range gives the same ID as a plain cast.
	/// </summary>
	public static int PositionID(Vector3 pos)
	{
		// E.g. a product of 3,000,000,000 becomes the long 3000000000 and wraps to -1294967296; a
		// negative product keeps its sign through %.
		return unchecked((int)(long)((pos.x * pos.y * pos.z) % 4294967296f));
	}

	// Position will be obtained as: pos + one * max => multipled
	public void AllocateID()
	{		
		// The shift keeps a zero axis from zeroing the whole product; the origin maps to
		// (500,500,500), ID 125000000.
		var pos = transform.position + Vector3.one * 500;

		ID = PositionID(pos);

		
		SaveID clash = MainGame.Get.saves.SaveIDs.Find(o => o.ID == ID && o != this);

		
		int i = 0;
		
		// Only the first object sharing this ID is resolved; of each pair with equal IDs, the one
		// with the greater-or-equal name hash moves up by one, which may meet a third ID and
		// continue. At most 50 steps run.
		if(clash)
		{
			while(i < 50 && MainGame.Get.saves.SaveIDs.Exists(o => o.ID == clash.ID && o != clash))
			{
				SaveID other	= MainGame.Get.saves.SaveIDs.Find(o => o.ID == clash.ID && o != clash);

				if(clash.name.GetHashCode() >= other.name.GetHashCode())
				{
					int oldID = clash.ID;
					clash.ID++;
					// Items holding the old ID must be rewritten or they lose their owner.
					clash.UpdateRefs(oldID);
				} 
				else
				{
					clash = other;
				}

				++i;
			}
		}
	}

	// Change all owner IDs of savable item scripts
	public void UpdateRefs(int oldID)
	{
		if(references == null)
			return;

		foreach(var v in references)
		{
			// data might have something wrong with it
			if(v != null && v.data != null && v.data.vars != null && v.data.vars.Count > 0)
			{
				for(int i = 0; i < v.data.vars.Count; i++)
				{
					var o = v.data.vars[i];

					// Immediately try to set owner id to this
					if (o.OwnerID == oldID)
					{
						o.OwnerID = ID;
						// o is a copy of the list entry, so the change only counts once stored
						// back.
						v.data.vars[i] = o;
					}
				}
			}
		}
	}

	public SaveIDData Save()
	{
		// Save gameobject parent state to indicate whether to not relativize transform
		return new SaveIDData
		{
			HasParent = transform.parent != null,

			Enabled = gameObject.activeInHierarchy,

			ID = ID,

			x = transform.position.x,
			y = transform.position.y,
			z = transform.position.z,
		};
	}

	public void LoadSaveID(SaveIDData sData)
	{
		// Objects that carry an Item are not restored here.
		if(gameObject.GetComponent<Item>())
		{
			return;
		}
	
		gameObject.SetActive(sData.Enabled);

		// Position is saved in world space, so it is only applied to objects that had no parent at
		// save time, after detaching them.
		if(!sData.HasParent)
		{
			transform.parent		= null;
			transform.position	    = new Vector3(sData.x, sData.y, sData.z);
		}
	}
}
