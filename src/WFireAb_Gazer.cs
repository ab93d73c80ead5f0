/*
 * Switches to a charged fire act after the weapon keeps tracking a live target long enough. Each
 * physics step, while it is not yet charged and the weapon is active, it looks for a target. An
 * overlap box at the fire position is tried first, then the nearest ray hits, where only layer-12
 * hits on avatars that are not dead count and the first hit on another layer stops the search.
 * Time on target builds up and losing the target resets it. Reaching NeedKeepTrackTime sets the
 * aim laser to its warning state and readies the switch act.
 */
using System.Linq;
using UnityEngine;


public class WFireAb_Gazer : BasicWeaponFireAb
{
    [Header("凝视者")]
    [Tooltip("切换fire的Act")]
    public AbActSwitchWFireAbFireAct SwitchFireAct;
    
    [Tooltip("所需瞄准时长")]
    public float NeedKeepTrackTime;
    
    [Tooltip("瞄准激光末端生成特效")]
    public GameObject AimLaserEndEffectPre;
    
    [Tooltip("末端特效生成间隔")]
    public float MaxLaserEndEffectSpawnBreak;

    protected bool m_HasLoadPowerPro;
    protected bool m_ConfirmFire;

    protected Transform m_CorrectTrackingTarget;
    protected Transform m_LastTrackingTarget;

    protected float m_Timer;
    protected float m_LaserEndEffectSpawnTimer;

    protected override void FuncOnFixedUpdate()
    {
        base.FuncOnFixedUpdate();
        GazeTargetAndSwitchFireAct();
    }

    protected void GazeTargetAndSwitchFireAct()
    {
        // Once charged, tracking stops entirely until CompleteFireAb clears the flag.
        if (m_HasLoadPowerPro)
        {
            return;
        }

        if (MyWeaponOwner.TotalState != Equipment.EquipmentState.Active)
        {
            return;
        }

        // Half extents (0,0,1) make a zero-width box along local z at the fire position, checked
        // against layer 12 only. Any overlap takes the first collider as the target.
        Collider[] shortRayHits = Physics.OverlapBox(MyWeaponOwner.DefFirePosition.position,
            new Vector3(0, 0, 1), transform.rotation, 1 << 12);

        if (shortRayHits.Length != 0)
        {
            m_CorrectTrackingTarget = shortRayHits[0].transform;
        }
        else
        {
            // Hits are sorted by distance because RaycastAll returns them in no set order. The ray
            // runs 100 units along transform.right.
            RaycastHit[] longRayHits = Physics.RaycastAll(MyWeaponOwner.DefFirePosition.position,
                transform.right, 100, LayerMask.GetMask("Enemy", "Obstacle")).OrderBy(h => h.distance).ToArray();

            if (longRayHits.Length == 0)
            {
                m_CorrectTrackingTarget = null;
            }
            else
            {
                for (int i = 0; i < longRayHits.Length; i++)
                {
                    // Dead layer-12 hits are skipped, so a live one further along can still be
                    // taken. The first hit on any other layer blocks the view and clears the
                    // target. If every hit is skipped, the target from the previous step stays.
                    if (longRayHits[i].transform.gameObject.layer == 12)
                    {
                        if (longRayHits[i].transform.GetComponent<BasicAvatar>().AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead)
                        {
                            continue;
                        }
                        m_CorrectTrackingTarget = longRayHits[i].transform;
                        break;
                    }
                    else
                    {
                        m_CorrectTrackingTarget = null;
                        break;
                    }
                }
            }
        }

        if (null == m_CorrectTrackingTarget || m_CorrectTrackingTarget.gameObject.layer != 12)
        {
            if (m_HasLoadPowerPro)
            {
                m_HasLoadPowerPro = false;
                ExchangeToNormalLaserMaterial();
                SwitchFireAct.FailureAction();
            }

            // Any step without a layer-12 target restarts the tracking time from zero.
            m_Timer = 0f;
            return;
        }

        // With NeedKeepTrackTime 1 and a 0.02 fixed step, about fifty steps in a row on target
        // trigger the switch.
        m_Timer += Time.fixedDeltaTime;
        if (m_Timer >= NeedKeepTrackTime)
        {
            //停止瞄准，切换act
            m_HasLoadPowerPro = true;

            ExchangeToInBuffLaser();
            SwitchFireAct.ReadyToExeAction();
            m_Timer = 0f;
        }

        m_LastTrackingTarget = m_CorrectTrackingTarget;
    }

    public void ExchangeToInBuffLaser()
    {
        // Without an aim laser effect on the weapon, the visual change is skipped.
        if (!MyWeaponOwner.AimLaserEffect)
        {
            return;
        }

        MyWeaponOwner.AimLaserEffect.PlayTargetStateAnim(Effect_AimLaser.StateOfAimLaer.Warning);
    }
    
    
    public void ExchangeToNormalLaserMaterial()
    {
        if (!MyWeaponOwner.AimLaserEffect)
        {
            return;
        }

        MyWeaponOwner.AimLaserEffect.RecoverOriAnimState();
    }


    public override void CompleteFireAb(TypeOfFinishFire endType)
    {
        base.CompleteFireAb(endType);
                
        // Ends the switched act and restores the laser look. Charge, timer and target are cleared
        // so the next fire starts tracking from nothing.
        SwitchFireAct.FailureAction();
        ExchangeToNormalLaserMaterial();
        m_HasLoadPowerPro = false;
        m_Timer = 0f;
        m_CorrectTrackingTarget = null;
    }

    public override void OnWeaponUnloaded()
    {
        base.OnWeaponUnloaded();
        // The target is cleared on unload, on storage and on reopening, so no earlier transform
        // carries into the next tracking step.
        m_CorrectTrackingTarget = null;
    }

    public override void OnWeaponBeStored()
    {
        base.OnWeaponBeStored();
        m_CorrectTrackingTarget = null;
    }

    public override void OnWeaponOpenIntoUsing()
    {
        base.OnWeaponOpenIntoUsing();
        m_CorrectTrackingTarget = null;
    }

    public override void OnUpdateAimLaserEnd(bool isAimLaserInfoCorrect, RaycastHit aimLaserInfo)
    {
        base.OnUpdateAimLaserEnd(isAimLaserInfoCorrect, aimLaserInfo);

        // Spawns an end-point effect at most once per MaxLaserEndEffectSpawnBreak seconds while
        // the aim laser info is valid. On an invalid hit the timer is held full, so the next valid
        // hit spawns at once.
        if (MaxLaserEndEffectSpawnBreak <= m_LaserEndEffectSpawnTimer)
        {
            if (isAimLaserInfoCorrect)
            {
                // Effect instances come from the level's shared effect pool.
                GameObject instance = MainLevelScene.EffectPool.Spawn(AimLaserEndEffectPre).gameObject;
                instance.transform.position = aimLaserInfo.point;
                m_LaserEndEffectSpawnTimer = 0f;
            }
            else
            {
                m_LaserEndEffectSpawnTimer = MaxLaserEndEffectSpawnBreak;
            }
        }
        else
        {
            m_LaserEndEffectSpawnTimer += Time.deltaTime;
        }
    }
}
