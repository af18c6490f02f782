using UnityEngine;

/// <summary>
/// The mission log's save record: which missions and sub-missions are active and which are done,
/// in the log's own order.
/// </summary>
public class MissionData : MonoBehaviour
{
	private MissionLog log;

	MissionLog Log
	{
		get
		{
			if (!log)
			{
				log = GetComponent<MissionLog>();
			}
			return log;
		}
	}

	/// <summary>
	/// Returns null when there is no mission log to save.
	/// </summary>
	public MissData SaveData()
	{
		if (!Log)
		{
			return null;
		}
		MissData data = new MissData();
		foreach (Mission m in Log.Missions)
		{
			MissData.MainM main = new MissData.MainM(m.active, m.done, m.subMissions.Count);
			for (int i = 0; i < m.subMissions.Count; i++)
			{
				main.subs[i] = new MissData.SubM(m.subMissions[i].active, m.subMissions[i].done);
			}
			data.Missions.Add(main);
		}
		return data;
	}

	/// <summary>
	/// Missions are matched by their place in the log. A done mission is completed again, which
	/// brings back what completing it changed in the level; an active one is activated; the rest
	/// are closed with their map markers hidden.
	/// </summary>
	public void LoadData(MissData data)
	{
		if (!Log || data == null)
		{
			return;
		}
		for (int i = 0; i < data.Missions.Count && i < Log.Missions.Count; i++)
		{
			MissData.MainM main = data.Missions[i];
			Mission m = Log.Missions[i];
			if (main.subs != null)
			{
				for (int j = 0; j < main.subs.Length && j < m.subMissions.Count; j++)
				{
					Restore(m.subMissions[j], main.subs[j].active, main.subs[j].done);
				}
			}
			Restore(m, main.active, main.done);
		}
		// The log shows the first open mission, as after completing one.
		Log.selectedMission = Log.Missions.Find(o => o.active && !o.done);
	}

	void Restore(Mission m, bool active, bool done)
	{
		if (done)
		{
			m.Done();
		}
		else if (active)
		{
			m.done = false;
			if (m.mapTarget && m.mapTarget.GetComponent<MapTarget>())
			{
				m.Activate();
			}
			else
			{
				m.active = true;
			}
		}
		else
		{
			m.done = false;
			m.active = false;
			if (m.mapTarget)
			{
				m.mapTarget.gameObject.SetActive(false);
			}
		}
	}
}
