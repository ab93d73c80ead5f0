/*
 * Moves a transform to a random spot along one axis around a center, which is either the player or
 * an assigned transform. CheckSpecificExtraCond stores the center in m_CurCenter and ExecuteAction
 * reads it, so the check must run first.
 */
using ExcelDataReader;
using UnityEngine;
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class AbActSelectPosInCoordinate : BasicAbAction
{

    public enum EFFECT_COORDINATE : int
    {
        HOR = 0,

        VER = 1

    }

    public enum SEARCH_CENTER : int
    {
        PLAYER = 0,

        ASSIGNED_TRAN = 1

    }

    [Tooltip("寻找点位会修改的坐标轴")]
    public EFFECT_COORDINATE EffectCoordinate;

    [Tooltip("移动的Transform组件")]
    public Transform EffectTran;

    [Tooltip("选择的距离")]
    public float SelectRange;


    [Tooltip("选择中心类型")]
    public SEARCH_CENTER SearchCenter;
    [Tooltip("")]
    public Transform AssignedCenter;

    protected Transform m_CurCenter;

    protected override bool CheckSpecificExtraCond()
    {
        switch(SearchCenter)
        {
            case SEARCH_CENTER.PLAYER:

                m_CurCenter = MainLevelScene.PlayerSc.transform;

                break;
            case SEARCH_CENTER.ASSIGNED_TRAN:

                m_CurCenter = AssignedCenter;

                // An unset assigned center makes the check fail, so ExecuteAction is never left
                // without a center.
                if(!m_CurCenter)
                {
                    return false;
                }
                break;
            default:break;

        }


        return true;
    }

    protected override void ExecuteAction()
    {

        // Random.Range with floats can return either bound. Example: SelectRange 3 and center x 10
        // give an x anywhere from 7 to 13.
        var diff = UnityEngine.Random.Range(-SelectRange, SelectRange);

        switch(EffectCoordinate)
        {

            case EFFECT_COORDINATE.HOR:

                // Only the chosen axis changes; the other two coordinates keep the transform's
                // current values.
                EffectTran.position = new Vector3(diff + m_CurCenter.position.x, EffectTran.position.y,EffectTran.position.z);

                break;

            case EFFECT_COORDINATE.VER:

                EffectTran.position = new Vector3(EffectTran.position.x, diff + m_CurCenter.position.y, EffectTran.position.z);
                
                break;

            default:break;
        }
    }


}
