/*
 * Runs an armour-piece gizmo that explodes when its movement state changes. It then fires the
 * "Explode" animation and clears both rotations so the blast is drawn upright. The animation-event
 * component gets a reference at spawn so it can call ShieldExplosion.
 */
using UnityEngine;


public class GizBurstShield : PiecesGizmos {
    [Header("爆裂装甲片")]
    [Tooltip("产生爆炸范围Pro的PAb")] public BasicPassiveAbility MyLaunchProPAb;

    #region -- 生成和初始化 --

    protected override void InitialGizOnSpawned() {
        base.InitialGizOnSpawned();
        MyAnimEvent.GetComponent<BurstShieldAnimEvent>().MyBS = this;

    }

    public override void InitGizOnGetRelatedObj(BasicAvatar owner) {
        base.InitGizOnGetRelatedObj(owner);

        // Sets up the explosion ability from its prefab for the player.
        MyLaunchProPAb.InitAsLocPAbByPrefab(MyPlayer);
    }

    protected override void ChangeMoveState() {
        base.ChangeMoveState();

        GizAnimator.SetTrigger("Explode");
        transform.rotation = Quaternion.Euler(Vector3.zero);
        BaseSprite.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    #endregion 

    #region -- 爆炸前摇结束  --

    public void ShieldExplosion() {
        MyLaunchProPAb.MainAction.ReadyToExeAction();
    }

    #endregion
}
