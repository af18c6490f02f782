/*
 * Runs an ordered list of tutorial tasks, one at a time. Each frame, Update polls the current
 * task's Check. On success, it hides the player's skills, plays a confirmation sound, and advances
 * to the next task, or ends the tutorial after the last one. OnGUI slides in a window on the right
 * that shows the current task's message. TutoData and LoadTuto restore progress from a save.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TutorialTask
{
    public enum TaskType
    {
        NONE,
        CHECKUSE,
        CHECKENABLE,
        CHECKPICKUP,
        CHECKBUTTON,
        CHECKLOCKED,
        TARGETOBJECT,
        TRIGGER,
        TIME
    }

    public string name = "TASK";
    [Multiline]
    public string message = "NO MESSAGE";
    public Transform target;
    public TaskType type;
    public KeyCode button;
    public float time = 10f;

    /// <summary>
    /// Polled every frame while the task is current; true means the task is complete.
    /// </summary>
    public bool Check()
    {
        switch( this.type )
        {
            case TaskType.CHECKUSE:
                return this.target.GetComponent<Item>().CheckUsed();

            case TaskType.CHECKLOCKED:
                // Completes once the target Item no longer reports being locked.
                return !this.target.GetComponent<Item>().CheckLocked();

            case TaskType.CHECKENABLE:
                // Returns true once the target is assigned and its object is active.
                if (this.target != null && this.target.gameObject.activeInHierarchy)
                    return true;
                else
                    return false;

            case TaskType.CHECKPICKUP:
                // A null target means the task wants no item selected; otherwise the selected item
                // must be the target.
                if ( this.target == null && Player.Get.SelectedItem == null )
                    return true;
                else if (this.target != null && Player.Get.SelectedItem == this.target)
                    return true;
                else
                    return false;

            case TaskType.CHECKBUTTON:
                if (Input.GetKey(this.button))
                    return true;
                else
                    return false;
                
            case TaskType.TARGETOBJECT:
                // A null target accepts any targeted object; otherwise the target itself must be
                // targeted.
                if ( this.target == null && Player.Get.TargetedObject != null )
                    return true;
                else if ( this.target != null && Player.Get.TargetedObject == this.target )
                    return true;
                else
                    return false;
                
            case TaskType.TRIGGER:
                // Completes once the target reference is null, including a target whose object
                // Unity has destroyed.
                if (this.target == null)
                    return true;
                else
                    return false;
                
            case TaskType.TIME:
                // Counts down the task's own time field, which is never restored, so a 10 second
                // task completes on the first frame after ten seconds of play.
                this.time -= Time.deltaTime;

                if (this.time < 0f)
                    return true;
                else
                    return false;
        }

        return false;
    }
}

[System.Serializable]
public struct TutoData
{
    /// <summary>
    /// Save record: TaskID indexes TaskList, and Done reports whether the tutorial has ended.
    /// </summary>
    public int TaskID;
    public bool Done;

    public TutoData(int id, bool done)
    {
        this.TaskID = id;
        this.Done = done;
    }
};

public class Tutorial : MonoBehaviour 
{
    public enum TutorialState
    {
        INTRODUCE,
        BEGIN
    };

    public List<TutorialTask> TaskList = new List<TutorialTask>();
    public TutorialTask currentTask = new TutorialTask();

    private int taskId;
    private bool tutorialEnded;

    private float timer;

	// Use this for initialization
	void Start () 
    {
        this.taskId = 0;
        // TaskList needs at least one entry.
        this.currentTask = this.TaskList[this.taskId];
	}
	
	// Update is called once per frame
	void Update()
    {
        if ( this.tutorialEnded || this.currentTask == null )
        {
            return;
        }
        
        if ( this.currentTask.Check() == true )
        {
            // Resetting the timer makes the window slide in again for the next task.
            this.timer = 0.0f;

            Player.Get.pSkills.skillsVisible = false;
            Audio.Get.HudSound( Audio.Get.HudSnd_Correct );

            this.taskId++;

            if ( this.taskId < TaskList.Count )
            {
                this.currentTask = this.TaskList[this.taskId];
            }
            else
            {
                this.currentTask = null;
                this.EndTutorial();
            }
        }
    }
    
    public void EndTutorial()
    {
        this.currentTask = null;

        Player.Get.pSkills.skillsVisible = true;
        Player.Get.SetScreenText("TUTORIAL COMPLETE");
        this.tutorialEnded = true;
    }
    
    public void SkipTutorial()
    {
        this.currentTask = null;

        Player.Get.pSkills.skillsVisible = true;
        Player.Get.SetScreenText("TUTORIAL COMPLETE");
        this.tutorialEnded = true;
    }
    
    void OnGUI()
    {
        if ( this.tutorialEnded || !HUD.Check() || this.currentTask == null || MainGame.Get.CutsceneRunning || MainMenu.Get.state != MainMenu.State.GAME )
        {
            return;
        }

        GUI.skin = MainGame.Get.MainSkin;
        
        // The style is a copy, so the changes below leave the shared default style untouched.
        GUIStyle style = MainGame.Get.DefaultStyle != null ? new GUIStyle( MainGame.Get.DefaultStyle ) : new GUIStyle();
        
        style.normal.background = HUD.Get.RTopBg;
        
        // Lerp clamps the timer to 0–1, so the width grows from 0 to 512 while the x position
        // stays at Screen.width minus that width, keeping the window's right edge on the screen
        // edge. The timer advances twice per call.
        GUI.Window( 200, new Rect( Screen.width - Mathf.Lerp( 0f, 512f, this.timer += Time.deltaTime ), 20f,
                                   Mathf.Lerp( 0f, 512f, this.timer += Time.deltaTime ), 334f ), this.TutoWindow, string.Empty, style );
    }
    
    void TutoWindow( int WindowID )
    {
        GUIStyle style = MainGame.Get.DefaultStyle != null ? new GUIStyle( MainGame.Get.DefaultStyle ) : new GUIStyle(); 
        
        style.wordWrap = true;
        style.alignment = TextAnchor.UpperRight;
        style.normal.textColor = Color.white;
        style.fontSize = 28;
        style.padding = new RectOffset( 20, 20, 10, 0 );
        // This alignment replaces the UpperRight set above.
        style.alignment = TextAnchor.MiddleCenter;
        
        GUIH.LabelShd( "OBJECTIVE UPDATE:", style );
        
        style.fontSize = 18;
        style.padding = new RectOffset( 20, 20, 60, 0 );
        style.alignment = TextAnchor.MiddleCenter;
        
        GUIH.LabelShd( "TUTORIAL", style );

        style.padding = new RectOffset( 20, 20, 20, 0 );
        style.alignment = TextAnchor.UpperRight;
        style.fontSize = 16;
        
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal(style, GUILayout.Width(500));
        GUIH.LabelShd( this.currentTask.message, style );
        GUILayout.EndHorizontal();
        GUILayout.EndHorizontal();
    }
    
    public int GetTaskID()
    {
        return this.taskId;
    }
    
    public bool IsDone()
    {
        return this.tutorialEnded;
    }
    
    /// <summary>
    /// When the save is not done, TaskID has to be a valid index into TaskList. When it is done,
    /// currentTask is left as it was, and Update and OnGUI return early.
    /// </summary>
    public void LoadTuto( TutoData td )
    {
        this.tutorialEnded = td.Done;
        this.taskId = td.TaskID;

        if (!this.tutorialEnded)
        {
            this.currentTask = this.TaskList[this.taskId];
        }
    }
}
