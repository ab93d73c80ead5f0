/*
 * Runs a bomb gizmo attached to a target avatar that explodes after DelayTime. The spawning action
 * supplies itself and the target through GetRelativeData and starts the countdown with
 * EnterWaitingState; Update advances it and keeps the bomb drawn one layer above the target.
 * Detaching and the timer both go through DragonBombExplore, which notifies the action. The
 * animation-event component can then call SpawnMeleePro and EndMeleePro to fire and end the
 * explosion projectile.
 */
using UnityEngine;


public class GizDragonBomb : BasicGizmos {
    public enum StateOfBomb {
        Attaching,
        Waiting,
        Explode
    }
    [Header("龙杭弹")]
    [Tooltip("延迟爆炸时间")] public float DelayTime;
    protected float passedTime;
    [Tooltip("产生爆炸范围Pro的PAb")] public BasicPassiveAbility MyLaunchProPAb;
    protected AbActLaunchSinglePro ActSinglePro;

    public StateOfBomb BombState;

    protected AbActSpawnAttachedBomb MyAbAct;

    #region -- 生成和初始化 --

    protected override void InitialGizOnSpawned() {
        // Set before base initialisation so the base sees that this gizmo has an animator.
        IfHasAnim = true;

        base.InitialGizOnSpawned();
        MyAnimEvent.GetComponent<DragonBombAnimEvent>().MyDragonBomb = this;
    }

    public override void InitGizOnGetRelatedObj(BasicAvatar owner) {
        base.InitGizOnGetRelatedObj(owner);

        MyLaunchProPAb.InitAsLocPAbByPrefab(MyOwner);
        ActSinglePro = MyLaunchProPAb.MainAction.GetComponent<AbActLaunchSinglePro>();

        // Resets the timer so a reused bomb counts from zero.
        passedTime = 0;
    }

    public void GetRelativeData(AbActSpawnAttachedBomb abAct, BasicAvatar targetAva) {
        MyAbAct = abAct;
        AttachedAva = targetAva;
    }

    #endregion 

    #region -- 更新相关 --

    protected override void Update() {
        base.Update();
        switch (BombState) {
            case StateOfBomb.Waiting:
                passedTime += Time.deltaTime;
                // With a DelayTime of 0 the bomb explodes on its first Waiting frame.
                if(passedTime >= DelayTime) {
                    passedTime = 0;
                    DragonBombExplore();
                }
                break;
            default:
                break;
        }

        if (AttachedAva) {
            // Keeps the bomb one sort layer above the target's sprite as the target's order
            // changes.
            UpdateSpriteRenderSort(AttachedAva.BaseSprite.sortingOrder + 1);
            if (AttachedAva.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead) {
                // When the target dies the spawning action is suspended and the animation is
                // triggered without going through DragonBombExplore.
                MyAbAct.SuspendAction();
                GizAnimator.SetTrigger("Explode");
            }
        }
    }

    protected void DragonBombExplore() {
        BombState = StateOfBomb.Explode;

        GizAnimator.SetTrigger("Explode");
        MyAbAct.OnTheBombExplored(this);
    }

    #endregion

    #region -- 外部调动相关 --

    public void EnterWaitingState() {
        BombState = StateOfBomb.Waiting;
    }
  
    #endregion 

    #region -- 产生爆炸Pro --

    public void SpawnMeleePro() {
        ActSinglePro.ReadyToExeAction();
        if(ActSinglePro.SpawnedPro) {
            // The projectile is aimed along the bomb's local right axis.
            ActSinglePro.SpawnedPro.SetTowardVec(transform.right);
            MyAbAct.RecordBombSpawnedMeleePro(ActSinglePro.SpawnedPro);
        }
    }

    public void EndMeleePro() {
        if(ActSinglePro.SpawnedPro) {
            ActSinglePro.SpawnedPro.EnterTheEndOfPro(Projectile.BasicProjectile.TypeOfProEndLife.Naturally);
            MyAbAct.IgnoreBombSpawnedMeleePro(ActSinglePro.SpawnedPro);
        }
    }

    #endregion

    public override void DetachFromTargetAva() {
        // Detaching explodes the bomb through the normal path, so the action is still notified.
        DragonBombExplore();
    }
}
