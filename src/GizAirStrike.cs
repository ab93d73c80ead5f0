/*
 * Drives an air-strike gizmo that starts above and to one side of its landing point, tweens down
 * onto it, then explodes at once or after a delay. GetRelativeData must supply the spawning
 * action, the landing point and the side before StartToStrike is called. StrikeState moves from
 * Flying to Landed to Exploding. Exploding fires the "Explode" trigger. The animation-event
 * component, given a reference to this gizmo at spawn, can then call StartMeleePro and
 * EndMeleePro, which fire the passive ability's projectile and register it with the spawning
 * action or remove it.
 */
using UnityEngine;
using DG.Tweening;


public class GizAirStrike : BasicGizmos {
    public enum StateOfStrike {
        Null,
        Flying,
        Landed,
        Exploding
    }
    [Header("空袭物")]
    [Tooltip("降落基础时间")] public float LandBaseTime = 0.8f;
    [Tooltip("开始基准高度")] public float StartBaseHeight = 10;
    [Tooltip("初始位置偏移角度区间01")] public float OffsetAngle01 = 45.0f;
    [Tooltip("初始位置偏移角度区间02")] public float OffsetAngle02 = 25.0f;
    protected float ActualLandTime;  
    protected Vector3 StrikeStartPos;
    protected Vector3 TargetLandPos;
    protected int FlyTowardIndex;

    /// <summary>
    /// Set by the flight, landing and explosion steps; Update reads it to run the delayed
    /// explosion.
    /// </summary>
    [HideInInspector] public StateOfStrike StrikeState;
    public enum TypeOfLandExplosion {
        Immediate,
        DelayByTime
    }
    [Tooltip("落地爆炸方式")] public TypeOfLandExplosion LandExplosionType;
    [Tooltip("延迟爆炸时间")] public float DelayExpTime = 2.0f;
    protected float PassedDelayTime;

    protected AbActSpawnAirStrikeGiz MyAbAct;
    [Tooltip("产生爆炸Pro的PAb")] public BasicPassiveAbility MyLaunchProPAb;
    protected AbActLaunchSinglePro ActSinglePro;




    protected override void OnDespawned() {
        base.OnDespawned();

        // Restores the 90° z rotation on the sprite that StartExplode zeroes, so the next spawn
        // flies in its flight orientation.
        BaseSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
    }

    #region -- 生成和初始化 --

    protected override void InitialGizOnSpawned() {
        base.InitialGizOnSpawned();
        MyAnimEvent.GetComponent<AirStrikeGizAnimEvent>().MyAS = this;

    }

    public override void InitGizOnGetRelatedObj(BasicAvatar owner) {
        base.InitGizOnGetRelatedObj(owner);

        // Binds the explosion ability to the owner and caches its single-projectile action, which
        // StartMeleePro and EndMeleePro read.
        MyLaunchProPAb.AssignRelativeObj(MyOwner);
        ActSinglePro = MyLaunchProPAb.MainAction.GetComponent<AbActLaunchSinglePro>();
        ActSinglePro.TotalInitAbAction(MyLaunchProPAb);
    }

    public void GetRelativeData(AbActSpawnAirStrikeGiz abAct, Vector3 landPos, int towardIndex) {
        MyAbAct = abAct;
        TargetLandPos = landPos;
        FlyTowardIndex = towardIndex;
    }

    public void StartToStrike() {
        //-- 确定出发Pos --
        float rndQ = StartBaseHeight + Random.Range(-StartBaseHeight * 0.12f, StartBaseHeight * 0.2f);
        StrikeStartPos = TargetLandPos + new Vector3(0, rndQ, 0);
        //-- 计算X坐标偏移 --
        float rndA = Random.Range(OffsetAngle02, OffsetAngle01);
        float Xoffset = rndQ * Mathf.Tan(rndA * Mathf.Deg2Rad);
        if (FlyTowardIndex == 0) {
            Xoffset *= -1.0f;
        }
        StrikeStartPos += new Vector3(Xoffset, 0, 0);
        //-- 确定下落时间 --
        ActualLandTime = LandBaseTime * (rndA / 25.0f);
        if (ActualLandTime < 0.3f) {
            ActualLandTime = 0.3f;
        } else if (ActualLandTime > 1.5f) {
            ActualLandTime = 1.5f;
        }

        transform.position = StrikeStartPos;

        // The start-to-target direction is assigned so the gizmo faces along its flight line.
        var TowardVec = (TargetLandPos - transform.position).normalized;
        AssignTowardVec(TowardVec);

        FlyToTheDesitnation();
    }

    #endregion

    #region -- 飞行中 --

    protected void FlyToTheDesitnation() {
        StrikeState = StateOfStrike.Flying;
        // Ease.InSine speeds up toward the ground, and OnLand runs when the tween completes.
        transform.DOMove(TargetLandPos, ActualLandTime).SetEase(Ease.InSine).OnComplete(() => {
            OnLand();
        });
    }

    #endregion

    #region -- 落地相关方法 --

    protected void OnLand() {
        StrikeState = StateOfStrike.Landed;

        // For DelayByTime nothing happens here; Update counts down while the state is Landed.
        if (LandExplosionType == TypeOfLandExplosion.Immediate) {
            StartExplode();
        } 
    }

    protected void StartExplode() {
        StrikeState = StateOfStrike.Exploding;

        GizAnimator.SetTrigger("Explode");
        BaseSprite.transform.localRotation = Quaternion.Euler(Vector3.zero);
        this.transform.rotation = Quaternion.Euler(Vector3.zero);
    }

    protected override void Update() {
        base.Update();

        if(StrikeState == StateOfStrike.Landed && LandExplosionType == TypeOfLandExplosion.DelayByTime) {
            PassedDelayTime += Time.deltaTime;
            if(PassedDelayTime >= DelayExpTime) {
                // The counter is reset before exploding so a later landing counts from zero.
                PassedDelayTime = 0;
                StartExplode();
            }
        }
    }

    #endregion 

    #region -- 产生爆炸Pro --

    public void StartMeleePro() {
        MyLaunchProPAb.MainAction.ReadyToExeAction();
        // Only a projectile that was actually spawned is recorded with the spawning action.
        if(ActSinglePro.SpawnedPro) {
            MyAbAct.RecordBombSpawnedMeleePro(ActSinglePro.SpawnedPro);
        }
    }

    public void EndMeleePro() {
        if (ActSinglePro.SpawnedPro) {
            // Ends the projectile naturally and then tells the action to stop tracking it.
            ActSinglePro.SpawnedPro.EnterTheEndOfPro(Projectile.BasicProjectile.TypeOfProEndLife.Naturally);
            MyAbAct.IgnoreBombSpawnedMeleePro(ActSinglePro.SpawnedPro);
        }
    }

    #endregion

}
