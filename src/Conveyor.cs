/*
 * Pushes avatars inside its trigger along a fixed direction on each physics step while the trap is
 * Actived. Trigger entry rejects avatars with IgnoreForceMovement on top of the base check, then
 * calls StartToEffect and records the avatar; trigger exit calls StopEffecting, which drops that
 * record. FixedUpdate moves every avatar in the inherited EffectedAvaList along ForceVec at
 * MoveVelocity. InitTrapData sets ForceVec from ForceDir and empties the records, while
 * ChangeConveyorDir swaps the direction at runtime and leaves the records alone.
 */
using System.Collections.Generic;
using UnityEngine;


public class Conveyor : BasicTrap
{
    public enum DirOfForce
    {
        Up,
        Down,
        Left,
        Right
    }

    /// <summary>
    /// One record per entering avatar. SlowBuff is the buff instance that FindAvaToRemoveBuff asks
    /// the avatar to remove.
    /// </summary>
    protected struct EffectedAvaStruct
    {
        public BasicAvatar Ava;
        public Buff SlowBuff;
    }
    [Header("传送带相关")]
    [Tooltip("作用方向")]
    public DirOfForce ForceDir;
    protected Vector3 ForceVec;

    [Tooltip("传送速度")]
    public float MoveVelocity = 0.0f;

    protected List<EffectedAvaStruct> ConveyorEffectedObjList = new List<EffectedAvaStruct>();

    protected override void OnSpawned()
    {
        base.OnSpawned();
        // The conveyor runs without animation, whatever the prefab's setting.
        HasAnim = false;
    }
    public override void InitTrapData()
    {
        base.InitTrapData();
        // Up and Down carry a small x component, while Left and Right are plain unit vectors.
        switch(ForceDir)
        {
            case DirOfForce.Up:
                ForceVec = Vector3.up + new Vector3(0.001f, 0, 0);
                break;
            case DirOfForce.Down:
                ForceVec = Vector3.down + new Vector3(0.001f, 0, 0);
                break;
            case DirOfForce.Left:
                ForceVec = Vector3.left;
                break;
            case DirOfForce.Right:
                ForceVec = Vector3.right;
                break;
            default:
                break;
        }
        // Clearing the records here discards any left over from an earlier activation.
        ConveyorEffectedObjList.Clear();
    }
    /// <summary>
    /// Uses the same mapping as InitTrapData, so avatars already being pushed continue along the
    /// new vector.
    /// </summary>
    public void ChangeConveyorDir(DirOfForce dir)
    {
        switch(dir)
        {
            case DirOfForce.Up:
            ForceVec = Vector3.up + new Vector3(0.001f, 0, 0);
            break;
            case DirOfForce.Down:
                ForceVec = Vector3.down + new Vector3(0.001f, 0, 0);
                break;
            case DirOfForce.Left:
                ForceVec = Vector3.left;
                break;
            case DirOfForce.Right:
                ForceVec = Vector3.right;
                break;
            default:
                break;
        }
    }
    public override void StopEffecting(BasicAvatar ava)
    {
        base.StopEffecting(ava);
        // Removes only the first record for this avatar and stops. List.Remove matches struct
        // records by their field values.
        for(int i = 0; i < ConveyorEffectedObjList.Count; ++i)
        {
            if(ConveyorEffectedObjList[i].Ava == ava)
            {
                ConveyorEffectedObjList.Remove(ConveyorEffectedObjList[i]);
                break;
            }
        }
    }

    protected override bool CheckTartgetCanBeEffect(BasicAvatar ba)
    {
        bool basicCheck = true;
        // Avatars that ignore forced movement never get a record and are never pushed.
        if(ba.IgnoreForceMovement)
        {
            basicCheck = false;
        }
        return basicCheck && base.CheckTartgetCanBeEffect(ba);
    }
    public override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);
        if(other.gameObject.layer == 19)
        {
            BasicAvatar ava = other.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva;
            if(!CheckTartgetCanBeEffect(ava))
            {
                return;
            }
            StartToEffect(ava);
            EffectedAvaStruct thisEAS = new EffectedAvaStruct();
            thisEAS.Ava = ava;
            ConveyorEffectedObjList.Add(thisEAS);
        }
    }

    public override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);
        if(other.gameObject.layer == 19)
        {
            BasicAvatar ava = other.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva;
            StopEffecting(ava);
        }
    }

    public void FindAvaToRemoveBuff(BasicAvatar ba)
    {
        for(int i = 0; i < ConveyorEffectedObjList.Count; ++i)
        {
            if(ConveyorEffectedObjList[i].Ava == ba)
            {
                // Visits every record for the avatar and ends each one's SlowBuff with the
                // BeSuspended ending.
                ConveyorEffectedObjList[i].Ava.RemoveBuffByIns(ConveyorEffectedObjList[i].SlowBuff, Buff.TypeOfEnding.BeSuspended);
            }
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if(this.TrapState != StateOfTrap.Actived)
        {
            return;
        }
        // Runs after base.FixedUpdate on each physics step, pushing at MoveVelocity along
        // ForceVec.
        for(int i = 0; i < this.EffectedAvaList.Count; ++i)
        {
            EffectedAvaList[i].BeForcedKeepMoving(ForceVec, MoveVelocity);
        }
    }
}
