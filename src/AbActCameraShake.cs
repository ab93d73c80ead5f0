/*
 * Starts one shake of the main level camera when executed. The per-axis strength is either rolled
 * at random inside the configured x and y ranges or copied from the fixed vector. The speed,
 * distance and count are passed to the camera control unchanged.
 */
using UnityEngine;


public class AbActCameraShake : BasicAbAction
{
    public enum SHAKE_DIRECTION_TYPE{ RANDOM, FIXED}

    [Tooltip("")]
    public SHAKE_DIRECTION_TYPE ShakeDirType;

    [Tooltip("各方向上的震动分量")]
    public Vector3 ShakeValueInEachDir;
    /// <summary>
    /// Holds the offset chosen by the last execution.
    /// </summary>
    protected Vector3 m_ActuValueInEachDir;

    [Tooltip("震动速度")]
    public float ShakeSpd;
    [Tooltip("震动距离")]
    public float ShakeDis;
    [Tooltip("震动时长")]
    public int ShakeNum;

    [Header("")]
    [Tooltip("最小x距离")]
    public float MinXValue;
    [Tooltip("最大x距离")]
    public float MaxXValue;
    [Tooltip("最小y距离")]
    public float MinYValue;
    [Tooltip("最大y距离")]
    public float MaxYValue;

    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        switch (ShakeDirType)
        {
            case (SHAKE_DIRECTION_TYPE.RANDOM):
                // The random offset never has a z component. Each axis is rolled independently
                // between its min and max.
                m_ActuValueInEachDir = new Vector3(Random.Range(MinXValue,MaxXValue),Random.Range(MinYValue,MaxYValue),0);
                break;

            case (SHAKE_DIRECTION_TYPE.FIXED):
                m_ActuValueInEachDir = ShakeValueInEachDir;
                break;

            default:
                break;
        }

        // The camera control is reached through the scene singleton, so MainLevelScene.Instance
        // must exist whenever this runs.
        MainLevelScene.Instance.MainCamControl.DoCameraShake(m_ActuValueInEachDir, ShakeSpd, ShakeDis, ShakeNum);
    }
}
