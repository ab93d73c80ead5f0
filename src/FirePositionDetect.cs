/*
 * Links a fire-point object to an avatar, either through a weapon or through an independent
 * behaviour weapon, so it can restore that avatar's terrain fire permission. The trigger callbacks
 * are empty. ManualRecoverFirePermit sets CanFireByTerrain and asks the avatar to re-evaluate, and
 * ToggleSelf does this after every activation change. DetachRelation clears all links, which turns
 * recovery into a no-op.
 */
using UnityEngine;
using Weapon;

//发射位置检查, 以黑色区域为例, 检查是否发射到了不该有的区域, 然后禁止发射, 直到符合规则时才继续
//直接附加在发射口的位置
//!!目前存在的特殊情况是: 只有一个武器附着在机甲上, 且此时开火了, 此时即使切换武器, 如果没有再开火, 情况不会改变
public class FirePositionDetect: MonoBehaviour
{
    //只有attack类型的武器中可以存在这个属性
    [HideInInspector]
    public BasicWeapon RelativeWeapon = null;       
    [HideInInspector]
    public BehavAvaIndieWeapon RelativeEIW = null;

    protected BasicAvatar m_relativeAva = null;

    public void InitForRealWeapon(BasicWeapon bw)
    {
        RelativeWeapon = bw;
        // A null weapon leaves any previously set avatar in place.
        if(RelativeWeapon)
        {
            m_relativeAva = RelativeWeapon.RelativeAvatar;
        }
    }

    public void InitForEnemyIndieW(BehavAvaIndieWeapon eiw)
    {
        RelativeEIW = eiw;
        // There is no null check here, so eiw must not be null.
        m_relativeAva = RelativeEIW.MyBehavAva;
    }

    public void DetachRelation()
    {
        RelativeWeapon = null;
        RelativeEIW = null;
        m_relativeAva = null;
    }

    //在区域内
    private void OnTriggerEnter(Collider collision)
    {
    }

    private void OnTriggerStay(Collider other)
    {

    }

    //离开区域
    private void OnTriggerExit(Collider collision)
    {
        
    }

    //无需上一层通知, 自己发现满足条件就解权
    //!!尽量小心, 某些情况下可能会过早解权, 需要多个点同时发送解权信号
    public void ManualRecoverFirePermit()
    {
        if(m_relativeAva == null)
        {
            return;
        }
        m_relativeAva.CanFireByTerrain = true;
        m_relativeAva.JudgeCanFire();
    }

    public void ToggleSelf(bool toggle)
    {
        gameObject.SetActive(toggle);
        ManualRecoverFirePermit();
    }
}
