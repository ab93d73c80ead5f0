/*
 * Fires a radial burst of projectiles from one anchor point in the XY plane.
 * CheckSpecificExtraCond calls CheckForFallout, which picks the burst centre into BasePosition and
 * sets IfPassedCheck. ExecuteAction then fills towardVecList with one direction per projectile,
 * either evenly spaced or random, via DecideEveryTowardVec. It launches one projectile along each
 * direction from that centre. Each launched general projectile is then pushed outward along its
 * own direction, so the check must run before execution for BasePosition to be current.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbActLaunchProByFallout : AbActLaunchProjectile
{
    [Header("辐射型发射发射物")]
    
    [Tooltip("基准朝向偏转类型")]
    public TypeOfDeflection BaseVecDeflectionType;
    
    [Tooltip("各辐射方向类型")]
    public TypeOfFallOutVec FalloutVecType;
    
    [Tooltip("辐射中心点类型")]
    public TypeOfBasePoint BasePointType;
    protected Vector3 BasePosition;
    
    [Tooltip("辐射方向数量")]
    public int FalloutDirNum; //发射物数量
    
    protected float m_perAngle;
    protected float DeflectionAngle;
    
    [Tooltip("辐射出的Pro起点位置偏移")]
    public OffsetOfStartPoint StartPointOffset;
    [Tooltip("基础偏移量")]
    public float StartPOffsetBaseDis;
    [Tooltip("偏移比率")]
    public float StartPOffsetRandomRate = 0.33f;

    protected bool IfPassedCheck;

    public bool IfCorrectProToward = true;

    #region 角度数据

    protected Vector3 OriDir = Vector3.up;
    //计算结果存入该List
    protected List<Vector3> towardVecList = new List<Vector3>();

    #endregion
    
    #region 可用的枚举

    public enum TypeOfFallOutVec
    {
        Average,
        Random
    }

    public enum TypeOfBasePoint
    {
        AtOwnerPos,
        AtHitPro,
        AtTargetAva,
        AtPAbPos,
        AtOwnerAtkPos,
        AtSelfPos
    }

    public enum TypeOfDeflection
    {
        Fixed,
        Random
    }

    public enum OffsetOfStartPoint
    {
        OriginCenter,
        OffsetWithFixedDis,
        OffsetWithRandomDis
    }

    #endregion
    
    #region 检查与执行

    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();

        // Raises the count to at least two directions; this happens only at init, so a later
        // change to FalloutDirNum is not clamped again.
        if (FalloutDirNum < 2)
            FalloutDirNum = 2;
    }

    protected override bool CheckSpecificExtraCond()
    {
        // CheckForFallout always runs first, so BasePosition is refreshed even when the base check
        // fails. The && skips the base check when no anchor was found.
        CheckForFallout();
        return IfPassedCheck && base.CheckSpecificExtraCond();
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        //决定 每个方向的朝向
        DecideEveryTowardVec();

        // Cleared on every execution so a value from an earlier burst does not carry over. It is
        // set to the attacked avatar only for the three anchors tied to an attack on it.
        m_IgnoredAva = null;
        switch (BasePointType)
        {
            case TypeOfBasePoint.AtHitPro:
            case TypeOfBasePoint.AtTargetAva:
            case TypeOfBasePoint.AtOwnerAtkPos:
                m_IgnoredAva = AvaOwnerAtked;
                break;
        }

        // towardVecList was just rebuilt with exactly FalloutDirNum entries, so every index here
        // is filled.
        for (int i = 0; i < FalloutDirNum; i++)
        {
            LaunchProjectile(BasePosition, towardVecList[i]);
        }
        
        AfterAllProLaunched();
    }

    protected override void LaunchProjectile(Vector3 launchPos, Vector3 towardVec)
    {
        base.LaunchProjectile(launchPos, towardVec);

        // SpawnedPro is read after the base launch, and only general projectiles are moved.
        if (LaunchProType == ProTypeOfLaunch.GeneralPro)
        {
            var offsetDis = StartPOffsetBaseDis;
            // OriginCenter and OffsetWithFixedDis both keep StartPOffsetBaseDis unchanged. Only
            // the random mode alters the distance.
            switch (StartPointOffset)
            {
                case OffsetOfStartPoint.OffsetWithRandomDis:
                    if(StartPOffsetRandomRate < 0)
                        StartPOffsetRandomRate = 0;
                    if (StartPOffsetRandomRate > 1)
                        StartPOffsetRandomRate = 1;

                    // The rate is clamped into [0, 1] first, so the factor is never negative. For
                    // example, base 2 with rate 0.33 gives a distance between 1.34 and 2.66.
                    offsetDis = StartPOffsetBaseDis * Random.Range(1 - StartPOffsetRandomRate, 1 + StartPOffsetRandomRate);
                    break;
                case OffsetOfStartPoint.OriginCenter:
                    break;
                case OffsetOfStartPoint.OffsetWithFixedDis:
                    break;
            }
            
            //这里也偏移一次，保证它不生成在中心，此时生成中心的点是 基础发射点 + 朝向某方向的基础偏移（可随机增减）当量值
            SpawnedPro.transform.position += towardVec * offsetDis;
        }
    }

    protected override void AfterAllProLaunched()
    {
        base.AfterAllProLaunched();
        
        
    }

    protected override void AssignProToward(Vector3 towardVec)
    {
        // When false, the base orientation step is skipped entirely and the projectile keeps
        // whatever rotation it spawned with.
        if (!IfCorrectProToward) return;
        
        base.AssignProToward(towardVec);
    }

    #endregion
    
    #region 检查该PAb承担的变量是否正确
    
    //检查真正用于配置弹幕形状的变量是否正确
    protected void CheckForFallout()
    {
        // Starts as failed so any anchor that cannot be resolved blocks the launch. BasePosition
        // keeps its previous value in that case.
        IfPassedCheck = false;
        switch (BasePointType)
        {
            case TypeOfBasePoint.AtOwnerPos:
                BasePosition = MyAvaOwner.transform.position;
                IfPassedCheck = true;
                break;
            case TypeOfBasePoint.AtHitPro:
                if (RelativePAb)
                {
                    switch (RelativePAb.TriggerActionType)
                    {
                        case BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAva:
                        case BasicPassiveAbility.TypeOfTriggerAction.OnProRecycle:
                            // Requires both a passive trigger from an owner projectile hit or a
                            // projectile recycle, and a hit projectile that allows triggering
                            // passives.
                            if (ProWhichHitTarget && ProWhichHitTarget.IfTriggerProHitPAb)
                            {
                                BasePosition = ProWhichHitTarget.transform.position;
                                IfPassedCheck = true;
                            }
                            break;
                    }
                }
                break;
            case TypeOfBasePoint.AtTargetAva: //命中单位为位置锚点 - 特好适配爆炸效果用的
                if (RelativePAb)
                {
                    if (RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAva)
                    {
                        if (ProWhichHitTarget && ProWhichHitTarget.IfTriggerProHitPAb)
                        {
                            // The check uses the hit projectile, but the centre is the attacked
                            // avatar's position.
                            BasePosition = AvaOwnerAtked.transform.position;
                            IfPassedCheck = true;
                        }
                    }
                }

                break;
            case TypeOfBasePoint.AtPAbPos: //用PAb作为锚点
                if (RelativePAb)
                {
                    // The passive ability takes precedence; RelativeEnemyAb is used only when
                    // there is no RelativePAb.
                    BasePosition = RelativePAb.transform.position;
                    IfPassedCheck = true;
                }
                else if (RelativeEnemyAb)
                {
                    BasePosition = RelativeEnemyAb.transform.position;
                    IfPassedCheck = true;
                }

                break;
            case TypeOfBasePoint.AtOwnerAtkPos:
                if (RelativePAb)
                {
                    if (RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAva)
                    {
                        BasePosition = PosOwnerAtked;
                        IfPassedCheck = true;
                    }
                }
                break;
            case TypeOfBasePoint.AtSelfPos:
                BasePosition = transform.position;
                IfPassedCheck = true;
                break;
            // Leaves IfPassedCheck false, so an unknown anchor type never launches.
            default:
                return;
        }
    }
    
    #endregion

    #region 确定每个朝向
    //角度制坐标系，单位方向默认（0, 1）
    protected virtual void DecideEveryTowardVec()
    {
        switch (FalloutVecType)
        {
            case TypeOfFallOutVec.Average:

                // The float cast avoids integer division, so 7 directions give about 51.43 degrees
                // instead of 51. For example, 4 directions give 90 degrees.
                m_perAngle = 360 / (float)FalloutDirNum; //得到每一方向向量之间的等分角度
                
                if (BaseVecDeflectionType == TypeOfDeflection.Random) //如果要求基础向量方向偏移，计算偏移角度
                {
                    // The integer Random.Range excludes its maximum, giving -10 to 10, which is
                    // -180 to 180 degrees in 18-degree steps. With Fixed, DeflectionAngle is not
                    // assigned here and keeps its current value.
                    int deflect = Random.Range(-10, 11); //选-180 ~ 180角度
                    DeflectionAngle = deflect * 18; //18度间隔
                }

                //计算实际的：每一个方向参考向量Vector3
                OriDir = Quaternion.AngleAxis(DeflectionAngle, Vector3.forward) * Vector3.up;

                // Clearing before adding keeps the list length equal to FalloutDirNum across
                // repeated executions.
                towardVecList.Clear(); //重算之前清空List
                
                //计算每一个方向向量（相对角度偏移顺序）
                for (int i = 0; i < FalloutDirNum; i++)
                {
                    // Rotating about Z keeps every direction in the XY plane. For example, with 4
                    // directions and no deflection, the result is up, left, down, right.
                    Vector3 k = Quaternion.AngleAxis(m_perAngle * i, Vector3.forward) * OriDir;
                    towardVecList.Add(k);
                }

                break;
            
            case TypeOfFallOutVec.Random:
                
                towardVecList.Clear();
                for (int i = 0; i < FalloutDirNum; i++)
                {
                    // Each angle is drawn independently, so directions can cluster.
                    // BaseVecDeflectionType and OriDir are ignored in this mode.
                    float randomTheta = 360 * Random.value; 
                    Vector3 randVec = Quaternion.Euler(0f, 0f, randomTheta) * Vector3.up;
                    towardVecList.Add(randVec);
                }

                break;
        }

        
    }
    
    #endregion
}
