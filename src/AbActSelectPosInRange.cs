/*
 * Moves a transform to a random position, either inside a box given by two corners or to a ground
 * point of the owner's current room, picked around the player.
 */
using ExcelDataReader;
using UnityEngine;
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class AbActSelectPosInRange : BasicAbAction
{

    public enum POS_SELECT_CONDITION : int
    {
        IN_RANGE = 0,

        IN_CUR_ROOM = 1,

    }

    [Tooltip("需要修改位置的Transform")]
    public Transform EffectTran;

    [Tooltip("点位选择规则")]
    public POS_SELECT_CONDITION PosSelectCond;

    [Header("In Cur Room")]

    [Tooltip("与给定点的扩展范围")]
    public float ExpandRadius;

    [Tooltip("检测可行性的碰撞器大小")]
    public float CollRadius;


    [Header("In range")]

    [Tooltip("左上限制距离")]
    public Vector3 TopLeftPos;
    [Tooltip("右下限制距离")]
    public Vector3 BottomRightPos;

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        float _newX;
        float _newY;
        switch (PosSelectCond)
        {

            case POS_SELECT_CONDITION.IN_RANGE:

                _newX = UnityEngine.Random.Range(TopLeftPos.x, BottomRightPos.x);
                _newY = UnityEngine.Random.Range(TopLeftPos.y, BottomRightPos.y);
                // This Vector3 constructor sets z to 0. Example: corners (-4, 3) and (4, -3) give
                // x in -4..4 and y in -3..3.
                EffectTran.position = new Vector3(_newX, _newY);
                break;
            case POS_SELECT_CONDITION.IN_CUR_ROOM:

                if(RelativeAb)
                {
                    // The player's position is the given point; ExpandRadius and CollRadius are
                    // passed on to the room's picker unchanged.
                    var target = RelativeAb.MyAvaOwner.RelativeDungRoom.RandomGetRoomGroundPos(MainLevelScene.PlayerSc.transform.position, ExpandRadius, CollRadius);
                    EffectTran.position = target;
                }
                else
                {
                    // Without an owning ability the transform stays where it is and only an error
                    // is logged.
                    Debug.LogError("CAUTION, SOMETHING WRONG HERE : " + gameObject.name);
                }
                break;
            default: break;

        };

    }


}
