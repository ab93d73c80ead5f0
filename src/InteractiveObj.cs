/*
 * Base for objects the player can interact with. Trigger enter and exit on layer 10 set the active
 * state and toggle the outline and key tip. Entry then either registers the object with the player
 * or fires the passive path at once. OnBeInteracted and PassiveTriggerFunc check state, cooldown
 * and permissions, start a cooldown coroutine, suspend the player's behaviour, hide the tip and
 * call the ActualInteractFunc hook that subclasses override. Permission is kept as a list of
 * source objects that have banned interaction, and CanInteract is true only while that list is
 * empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InteractiveObj : BasicObj
{
    #region 枚举部分
    public enum StateOfInterObj
    {
        Inactive,
        Actived
    }

    public enum TypeOfTriggerAct
    {
        Null,
        ActiveTrigger,
        PassiveTrigger
    }

    #endregion
    [Header("可交互对象")]
    [Tooltip("交互触发类型")]
    public TypeOfTriggerAct TriggerActType;

    [Tooltip("交互时是否显示边框")]
    public bool IfShowOutLine=true;
    /// <summary>
    /// Recomputed by ToggleInteractPermit from the ban list; RecoverInteractPermit forces it to
    /// true.
    /// </summary>
    public bool CanInteract=true;//控制是否可交互

    [Tooltip("")]
    public Transform InterTipPos;
    protected RectTransform m_SpawnedTip;

    public StateOfInterObj InterObjState;

    [Tooltip("交互CD")]
    public float InteractCDTime=0.5f;

    [HideInInspector]
    public List<GameObject> BanInteractObjList = new List<GameObject>();

    [Tooltip("交互部分的sprite")]
    public GameObject InteractAreaSprite;

    [Tooltip("")]
    public Animator MainSpAnimator;

    protected Player RelativePlayer;

    [HideInInspector]
    public bool IsInCD;

    [Tooltip("")]
    public Collider MainTrigger;



    /// <summary>
    /// Clears all bans on despawn, so the object comes back from the pool interactable.
    /// </summary>
    protected override void OnDespawned()
    {
        base.OnDespawned();
        this.RecoverInteractPermit();
    }

    protected override void Start()
    {
        base.Start();
        Initial();
    }
    /// <summary>
    /// 在Start中调用这个方法
    /// 代替Start的初始化方法，防止子类重载Start后导致一些需要执行的初始化没有执行
    /// </summary>
    public virtual void Initial()
    {
        // Sets the state to Inactive, takes the scene's player if one exists yet, and hides the
        // outline and tip.
        InterObjState = StateOfInterObj.Inactive;
        if (MainLevelScene.PlayerSc)
        {
            RelativePlayer = MainLevelScene.PlayerSc;
        }

        ToggleOutLine(false);
    }

    protected virtual void Update()
    {

    }
    /// <summary>
    /// 使交互使能
    /// </summary>
    /// <param name="sourceObj">阻止交互使能的来源对象</param>
    public virtual void ToggleInteractPermit(bool toggle, GameObject sourceObj)
    {
        if (toggle)
        {
            if (BanInteractObjList.Contains(sourceObj))
            {
                BanInteractObjList.Remove(sourceObj);
            }
        }
        else
        {
            BanInteractObjList.Add(sourceObj);
        }
        if (BanInteractObjList.Count == 0)
        {
            this.CanInteract = true;
        }
        else
        {
            this.CanInteract = false;
        }
    }

    public void RecoverInteractPermit()
    {
        BanInteractObjList.Clear();
        this.CanInteract = true;
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        // Only colliders on layer 10 count, and the object treats them as the player by taking
        // MainLevelScene.PlayerSc.
        if (other.gameObject.layer == 10)
        {
            //赋值主角
            RelativePlayer = MainLevelScene.PlayerSc;

            this.InterObjState = StateOfInterObj.Actived;
            //描边部分
            if (IfShowOutLine && CanInteract)
            {
                ToggleOutLine(true);
            }
            //交互触发部分
            switch (this.TriggerActType)
            {
                case TypeOfTriggerAct.ActiveTrigger:
                    OnPlayerStandBy();
                    break;
                case TypeOfTriggerAct.PassiveTrigger:
                    PassiveTriggerFunc();
                    break;
            }
        }

    }


    /// <summary>
    /// 玩家离开范围
    /// </summary>
    /// <param name="other"></param>
    protected virtual void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == 10)
        {
            this.InterObjState = StateOfInterObj.Inactive;
            // Unlike on entry, the outline is cleared whether or not interaction is allowed.
            if (IfShowOutLine)
            {
                ToggleOutLine(false);
            }

            if (TriggerActType == TypeOfTriggerAct.ActiveTrigger)
            {
                OnPlayerWalkAway();
            }
        }

    }

    /// <summary>
    /// 玩家进入范围后调用
    /// </summary>
    public virtual void OnPlayerStandBy()
    {
        //如果主角身上已经注册了可交互对象，就把那个可交互对象解除注册
        if (RelativePlayer.CurInteractObj && RelativePlayer.CurInteractObj != this)
        {
            RelativePlayer.CurInteractObj.ToggleOutLine(false);
        }
        //让主角注册自己，通过主角检查自己身上是否有可以交互的内容
        RelativePlayer.SetCurInteractObj(this);
    }

    /// <summary>
    /// 玩家离开时调用
    /// </summary>
    public virtual void OnPlayerWalkAway()
    {
        if (RelativePlayer.CurInteractObj == this)
        {
            RelativePlayer.RemoveInteractObj(this);
        }
    }

    /// <summary>
    /// 高亮
    /// </summary>
    /// <param name="toggle"></param>
    public virtual void ToggleOutLine(bool toggle)
    {
        if (!IfShowOutLine)
        {
            return;
        }
        // Without an area sprite, neither the outline nor the key tip changes.
        if (InteractAreaSprite)
        {
            InteractAreaSprite.GetComponent<SpriteCustomRender>().Z_ToggleOutlineOnce(toggle);
            ToggleInterTip(toggle);
            
        }
    }

    /// <summary>
    /// 交互提示处理
    /// </summary>
    /// <param name="toggle"></param>
    public virtual void ToggleInterTip(bool toggle)
    {
        if (toggle)
        {
            // At most one tip is held; a second true call does nothing while one exists.
            if (InterTipPos&&CanInteract&&!m_SpawnedTip)
            {
                this.m_SpawnedTip = BattleInfoShowMng.BIMInstance.SpawnInteractionKeyTip(InterTipPos.position);
            }
        }
        else
        {
            if (m_SpawnedTip)
            {
                BattleInfoShowMng.BIMInstance.RecyleKeyTip(m_SpawnedTip);
                m_SpawnedTip = null;
            }
        }
        
    }
    public virtual void ReseetInterTip()
    {
        // Only respawns a tip that already exists, at InterTipPos, which must then be set.
        if (m_SpawnedTip)
        {
            BattleInfoShowMng.BIMInstance.RecyleKeyTip(m_SpawnedTip);
            this.m_SpawnedTip= BattleInfoShowMng.BIMInstance.SpawnInteractionKeyTip(InterTipPos.position);
        }
    }
    /// <summary>
    /// 是否可以进行交互检测(与当前的CD是完全不同的两件事)
    /// </summary>
    /// <returns></returns>
    protected virtual bool CheckInteractCondition()
    {
        return true;
    }

    /// <summary>
    /// 接受交互
    /// </summary>
    public virtual void OnBeInteracted()
    {
        // Any failed check returns silently with no cooldown started. To pass, the object must be
        // active, out of cooldown and outside dialog, have a player, pass CheckInteractCondition,
        // allow interaction and be enabled.
        if (InterObjState == StateOfInterObj.Inactive||IsInCD||DialogManager.IsInDialog)
        {
            return;
        }
        if (RelativePlayer==null)
        {
            return;
        }
        if (!CheckInteractCondition()||!CanInteract)
        {
            return;
        }
        if (!isActiveAndEnabled)
        {
            return;
        }

        // The cooldown starts before ActualInteractFunc, so IsInCD is already true while the hook
        // runs.
        StartCoroutine(EnterCD());
        MainLevelScene.PlayerSc.SuspendAllBehaviour();
        ToggleInterTip(false);
        ActualInteractFunc();
    }
    /// <summary>
    /// 被动触发控制
    /// </summary>
    public virtual void PassiveTriggerFunc()
    {
        // Unlike OnBeInteracted, this skips the dialog, player and enabled checks.
        if (InterObjState == StateOfInterObj.Inactive || IsInCD)
        {
            return;
        }
        if (!CheckInteractCondition()||!CanInteract)
        {
            return;
        }

        StartCoroutine(EnterCD());
        MainLevelScene.PlayerSc.SuspendAllBehaviour();
        ToggleInterTip(false);
        ActualInteractFunc();
    }
    /// <summary>
    /// 权威的接受交互函数
    /// </summary>
    public virtual void ActualInteractFunc()
    {

    }

    /// <summary>
    /// 交互CD
    /// </summary>
    /// <returns></returns>
    public IEnumerator EnterCD()
    {
        IsInCD = true;
        // With the default of 0.5 seconds, a second interaction within half a second of the first
        // is refused.
        yield return new WaitForSeconds(InteractCDTime);
        IsInCD = false;
    }

    /// <summary>
    /// 离开交互触发器复原部分显示
    /// </summary>
    public virtual void ExitInteract()
    {
        ToggleInterTip(false);
    }

    #region Animator控制
    /// <summary>
    /// 播放指定动画到指定状态
    /// </summary>
    /// <param name="stateName">动画状态名</param>
    /// <param name="rate">规范化时间 0～1</param>
    public void PlayTargetStateAnim(string stateName, float rate)
    {
        // Plays on layer 0; a rate of 0 starts the state from its beginning and 0.5 starts it from
        // the middle.
        MainSpAnimator.Play(stateName, 0, rate);
    }
    #endregion
}
