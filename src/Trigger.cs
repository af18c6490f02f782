/*
 * A one-shot trigger volume that runs a configured action when the player enters or stays inside
 * it. Start tints detection areas red and moves the object onto the "Trigger" layer.
 * OnTriggerEnter and OnTriggerStay both call chooseAction, and a true result marks the trigger
 * used and deactivates it. A false result leaves it armed, so it retries on the next contact.
 * SaveTrigger and LoadTrigger carry the id, used flag and active state through saves, and
 * AllocateID derives the id from the trigger's position.
 */
using UnityEngine;
using System.Collections.Generic;

public class Trigger : MonoBehaviour {
    public enum TriggerType
    {
        CompleteMission,
        ChangeLevel,
        SendMessage,
        DetectionArea,
        ChangeWaypointloop,
        EnableObject,
        AddMana,
        AddHealth,
        None
    }

    public bool DontSave = false;
    public TriggerType type;
    public Transform target;
    public List<Transform> targets = new List<Transform>();
    public string message;

    public List<WaypointContainer> wpcontainers = new List<WaypointContainer>();

    /// <summary>
    /// int01 and int02 are zero-based mission and sub-mission indices for CompleteMission; the
    /// default -1 in int02 means no sub-mission.
    /// </summary>
    public int int01;
    public int int02 = -1;

    public ItemProperty Prop;

    private int id;
    public int ID { get { return this.id; } set { this.id = value; }}

    /// <summary>
    /// Once set, both contact handlers stop firing, and Update hides the object, including after
    /// LoadTrigger restores a used trigger.
    /// </summary>
    private bool used;
    public bool GetUsed { get { return this.used; } }

    /// <summary>
    /// Reused as the save record: SaveTrigger overwrites and returns this same instance, and
    /// LoadTrigger replaces it with the loaded one.
    /// </summary>
    private TriggerData data = new TriggerData();

    private void Start()
    {
        if (this.type == TriggerType.DetectionArea)
            this.renderer.material.color = Color.red * 0.5f;

        this.gameObject.layer = LayerMask.NameToLayer("Trigger");
	}

    private void Update()
    {
        // Flashes while the player's detection timer runs: half red plus red scaled by the timer
        // and by PingPong(Time.time, 0.75), which swings between 0 and 0.75.
        if (Player.Get && Player.Get.Detectionflashtimer > 0f && this.renderer)
            this.renderer.material.color = Color.red * 0.5f + Color.red * Player.Get.Detectionflashtimer * Mathf.PingPong(Time.time, 0.75f);

        if (this.used && this.gameObject.activeSelf)
            this.gameObject.SetActive(false);
    }

    private void OnTriggerEnter(Collider collision)
    {
        // Contacts in the first two seconds after a level load are ignored.
        if (Time.timeSinceLevelLoad < 2f)
            return;

        if (collision.transform == Player.Get.transform && !this.used )
        {
            // With no assigned target, the player becomes the target, so SendMessage then goes to
            // the player.
            if (this.target == null)
                this.target = collision.transform;

            if (chooseAction() == true)
            {
                this.used = true;
                this.gameObject.SetActive(false);
            }
        } 
    }

    private void OnTriggerStay(Collider collision)
    {
        // Stay repeats the Enter logic every physics step, so actions that returned false keep
        // retrying while the player remains inside.
        if (Time.timeSinceLevelLoad < 2f)
            return;

        if (Player.Get && collision.transform == Player.Get.transform && !this.used )
        {
            if (this.target == null)
                this.target = collision.transform;

            if (chooseAction() == true)
            {
                this.used = true;
                this.gameObject.SetActive(false);
            }
        }
    }

    private bool chooseAction()
    {
        if (this.used)
            return false;

        switch (type)
        {
            case TriggerType.ChangeLevel:
                Application.LoadLevel(this.message);
                return true;

            case TriggerType.CompleteMission:
                if (!MissionLog.Get)
                    return false;

                // The indices are passed one-based; for example int01 = 2 and int02 = 0 give
                // MissionDone(3, 1, false). MissionDone's result decides whether the trigger is
                // used up.
                if (int02 >= 0)
                {
                    return MissionLog.Get.MissionDone(int01 + 1, int02 + 1, false);
                }
                else
                {
                    return MissionLog.Get.MissionDone(int01 + 1, -1, false);
                }

            case TriggerType.SendMessage:
                if (this.target)
                {
                    this.target.SendMessage(this.message, SendMessageOptions.DontRequireReceiver);
                }

                return true;

            case TriggerType.DetectionArea:
                Player.Get.SetDetectionArea();
                // Returning false keeps the area active, so it reapplies on every step the player
                // stays inside.
                return false;

            case TriggerType.ChangeWaypointloop:
                // targets and wpcontainers are paired by index, so wpcontainers needs at least as
                // many entries as targets.
                for (int i = 0; i < this.targets.Count; i++)
                {
                    if (this.targets[i] != null && this.wpcontainers[i] != null)
                    {
                        EnemyScript script = this.targets[i].GetComponent<EnemyScript>();

                        if (script)
                        {
                            script.ChangeLoop(this.wpcontainers[i]);
                        }
                    }
                }

                return true;

            case TriggerType.EnableObject:
                this.target.gameObject.SetActive(true);

                foreach (Transform trans in this.targets)
                {
                    trans.gameObject.SetActive(true);
                }

                return true;

            case TriggerType.AddHealth:
                // A full player returns false, which leaves the pickup in place until it is
                // needed.
                if (Player.Get.Health < 100f)
                {
                    Player.Get.ExtraLife();
                    return true;
                }
                else
                    return false;

            case TriggerType.AddMana:
                if (Player.Get.Mana < 100f)
                {
                    Player.Get.ExtraMana();
                    return true;
                }
                else
                    return false;
        }

        return false;
    }

    public TriggerData SaveTrigger()
    {
        this.data.ID = this.id;
        this.data.used = this.used;
        this.data.active = this.gameObject.activeSelf;

        return data;
    }

    public void LoadTrigger(TriggerData td)
    {
        this.data = td;
        this.id = td.ID;
        this.used = td.used;
        this.gameObject.SetActive(td.active);
    }

    public void AllocateID()
    {
        // The position is shifted by 500 on each axis before SaveID.PositionID turns it into an
        // id.
        Vector3 pos = this.transform.position + Vector3.one * 500;
        
        this.id = SaveID.PositionID(pos);

        Trigger trigger = MainGame.Get.saves.Triggers.Find((Trigger o) => o.ID == this.id && o != this);

        int count = 0;

        if (trigger)
        {
            // Runs up to 50 rounds while another registered trigger shares the current trigger's
            // id.
            while ((count < 50) && MainGame.Get.saves.Triggers.Exists((Trigger o) => o && o.ID == trigger.ID && o != trigger))
            {
                Trigger trig = MainGame.Get.saves.Triggers.Find((Trigger o) => o.id == trigger.ID && o != trigger);

                // Of two clashing triggers, the one whose name hash is greater or equal has its id
                // bumped by one; otherwise the other becomes the one examined next.
                if (trigger.name.GetHashCode() >= trig.name.GetHashCode())
                {
                    trigger.id++;
                }
                else
                {
                    trigger = trig;
                }

                count++;
            }
        }

        // Hitting the 50-round cap logs an error and keeps whatever ids were reached.
        if (50 <= count)
        {
            Debug.LogError("Error Generating ID >.< " + this.gameObject.name + " " + this.id);
        }
    }

    private void ParseMissionNumbers(string missionstring, out int mission, out int subMission)
    {
        missionstring = missionstring.Replace(" ", string.Empty);
        string[] mStr = missionstring.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

        Debug.Log(mStr[0]);
        Debug.Log(mStr[1]);

        mission = int.Parse(mStr[0]);
        subMission = int.Parse(mStr[1]);
    }
}
