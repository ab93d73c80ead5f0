/*
 * Explosive trap that shows a warning area before it breaks. On breaking it hides the area, shakes
 * the main camera, fires the first trap ability and draws the spawned explosion two sorting orders
 * above the bucket.
 */
using UnityEngine;

public class ExplosiveBucket : BasicBreakableTrap
{
    [Tooltip("")]public GameObject WarningArea;
    protected override void WorkBeforeBrokenOnceCount()
    {
        WarningArea.gameObject.SetActive(true);
    }

    protected override void ActuBrokenOnceFunc()
    {
        WarningArea.gameObject.SetActive(false);
        
        Camera.main.GetComponent<CameraController>().DoCameraShake(Vector3.right, ShakeSpeed, ShakeDistance, ShakeNumber, transform.position);
        //爆炸伤害
        TrapAbilitiesList[0].ExecuteAllAction();

        //爆炸效果
        var exploObj = (TrapAbilitiesList[0].TrapActions[0] as AbActTrapLaunchProjectile).SpawnedPro;
        exploObj.MySpriteRenderer.sortingOrder = BaseSprite.sortingOrder + 2;

        base.ActuBrokenOnceFunc();
    }
}
