/*
 * A pointer that, while RelObj is set, places itself each frame along the camera controller's
 * position toward the target and rotates to face that way. InitGenPosTip must run first, since it
 * fetches MainCamCtrl from MyMng.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PathologicalGames;
public class GenPosTip : BasicBattleInfoUI {

    [HideInInspector]public GameObject RelObj;
    [Tooltip("图标偏移量")]public float OffsetValue=10f;
    [Tooltip("需要旋转以指向指定位置的节点")]public Transform RotateParent;
    [Tooltip("")]public float RotatePartDis;
    protected CameraController MainCamCtrl;
    public virtual void InitGenPosTip(GameObject sourceObj)
    {
        MainCamCtrl = MyMng.MainCamCtrl;
        RelObj = sourceObj;
        UpdateScale();
    }
    protected virtual void UpdateScale()
    {
        
    }

    protected void Update()
    {
        if (RelObj)
        {
            UpdateSelfPosition();
        }
    }

    protected virtual void UpdateSelfPosition()
    {
        Vector3 pos = MainCamCtrl.GetPosFromEnemyToward(RelObj.transform.position);
        Vector3 dir = pos.normalized;
        // Pulled back toward the centre by OffsetValue, e.g. pos (300, 0) with offset 10 gives
        // (290, 0).
        this.transform.localPosition = pos - dir * OffsetValue;
        float angle = Vector3.Angle(dir, Vector3.up);
        // Vector3.Angle is unsigned; a direction to the right, (1, 0, 0), crosses up with z 1, so
        // the angle becomes -90 and turns clockwise.
        if (Vector3.Cross(dir, Vector3.up).z > 0)
        {
            angle = -angle;
        }
        if(RotateParent)
        {
            RotateParent.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
            // The rotating part is also moved RotatePartDis along the rotated up direction.
            RotateParent.localPosition=(Quaternion.Euler(new Vector3(0, 0, angle))*Vector3.up)*RotatePartDis;
        }
        else
        {
            this.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }
    }
}
