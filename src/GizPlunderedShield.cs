/*
 * A shield piece flies straight at the target given by InitPlunderedGiz at MoveSpeed. When it
 * touches a layer-10 collider, it heals that player's shield by the stored amount and returns
 * itself to the gizmo pool. If FlyTimeLimit seconds pass first, it heals the scene's player anyway
 * and recycles itself. Despawning resets the move flag and timer for reuse.
 */
using UnityEngine;

public class GizPlunderedShield : PiecesGizmos
{
    [Tooltip("移速")]
    public float MoveSpeed = 8f;
    protected bool Canmove = false;
    protected float FlyTimeLimit = 5;
    protected int HealValue;
    [HideInInspector]
    public Transform TargetTrans;
    protected Vector3 targetVec;
    protected float FlyingTime = 0;
    
	protected override void OnSpawned() {
		base.OnSpawned();
    }

    protected override void OnDespawned() {
	    base.OnDespawned();
	    Canmove = false;
        FlyingTime = 0;
    }

    public void InitPlunderedGiz(Transform targetTrans,int healV) {
        TargetTrans = targetTrans;
	    Canmove = true;
        HealValue = healV;
    }

    protected override void Update() {
	    base.Update();
	    if (Canmove) {
		    // The direction is recomputed every frame so the piece homes on a moving target;
		    // TargetTrans has to be set before Canmove turns true.
		    targetVec = TargetTrans.position - transform.position;
            transform.position += targetVec.normalized * MoveSpeed * Time.deltaTime;
            FlyingTime += Time.deltaTime;
            // With the defaults, 5 seconds at 8 units per second allows up to 40 units of travel
            // before the timeout heal.
            if (FlyingTime >= FlyTimeLimit) {
                Canmove = false;
                FlyingTime = 0;
                OverTimeRecycleAndHeal();
            }
        }
    }


    protected override void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == 10) {
            Canmove = false;
            // This expects layer-10 colliders to carry an AvaSelfCollDetecter whose RelativeAva is
            // a Player.
            var targetPlayer = other.GetComponent<AvaSelfCollDetecter>().RelativeAva as Player;
            //去治疗它身上的护盾
            targetPlayer.BeHealed<Player>(targetPlayer,BasicAvatar.TypeOfDmgOrHeal.OnlyShield, HealValue);
            MainLevelScene.Instance.GizmosPool.Despawn(transform);
        }
    }

    protected void OverTimeRecycleAndHeal() {
        Player recordPlayer = MainLevelScene.PlayerSc;
        if(recordPlayer)
            recordPlayer.BeHealed<Player>(recordPlayer, BasicAvatar.TypeOfDmgOrHeal.OnlyShield, HealValue);
        // The IsSpawned guard keeps the timeout path from despawning an instance the pool already
        // holds.
        if (MainLevelScene.Instance.GizmosPool.IsSpawned(transform)) {
            MainLevelScene.Instance.GizmosPool.Despawn(transform);   
        }
    }
}
