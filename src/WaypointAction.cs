/*
 * A serializable description of one action that a waypoint performs. A Type selects the behaviour,
 * and generic value, position, object and flag fields hold its parameters. childActions with the
 * IF/ELSE operand allow nested, conditional actions.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WaypointAction
{
    public enum Type
    {
        COMMAND,
        NEXT,
        ANIMATION,
        GRAB,
        USE,
        IDLE,
        SIT,
        CHECKUSE,
        ENABLEOBJECT,
        DISABLEOBJECT,
        DROP,
        CHANGEWAYPOINT,
        CHECKMARK,
        HASITEM,
        USEWITH,
        SENDCOMMAND,
        PARENTING,
        STATE,
        SPEAK,
        ADDITEMPROPERTY
    }

    public enum Operand
    {
        NONE,
        IF,
        ELSE
    }

	[HideInInspector]
    public string name;
	[HideInInspector]
    public WaypointAction.Type type = WaypointAction.Type.IDLE;
	[HideInInspector]
    public List<Waypoint> waypoints = new List<Waypoint>();
	[HideInInspector]
    public float val01;
	[HideInInspector]
    public float val02;
	[HideInInspector]
    public Vector3 pos01;
	[HideInInspector]
    public Vector3 pos02;
	[HideInInspector]
    public Transform obj01;
	[HideInInspector]
    public Transform obj02;
	[HideInInspector]
    public List<WaypointAction> childActions = new List<WaypointAction>();
	[HideInInspector]
    public bool boolVal1;
	[HideInInspector]
    public bool boolVal2;
	[HideInInspector]
    public bool boolVal3;
	/// <summary>
	/// Marks this action as plain, an IF condition, or an ELSE branch.
	/// </summary>
	[HideInInspector]
    public WaypointAction.Operand lOperator;
	[HideInInspector]
    public Item useItem;
	[HideInInspector]
    public bool ActionDone;
	[HideInInspector]
    public WaypointAction action;
	[HideInInspector]
    public WaypointContainer WPContainer;
	[HideInInspector]
    public AnimationClip animation;
	[HideInInspector]
    public ConversationPack convPack;
	[HideInInspector]
    public VoiceLine voiceLine;
	[HideInInspector]
    public ItemProperty iProperty;
    
    /// <summary>
    /// The operand defaults to NONE, so a parameterless construction gives a plain, unconditional
    /// IDLE action.
    /// </summary>
    public WaypointAction( WaypointAction.Operand op = WaypointAction.Operand.NONE )
    {
        this.lOperator = op;
    }
}
