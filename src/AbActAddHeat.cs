/*
 * Adds heat to the player's current weapon when the ability action runs. The extra condition
 * passes only while a current weapon exists and its heat state is Normal. On execution an optional
 * effect is spawned on the owner and turned to match the player's facing. The heat amount is then
 * derived from the chosen value type, optionally scaled by a named node in PlayerExtraData, and
 * passed to IncreaseHeat.
 */
using UnityEngine;
using Weapon;

public class AbActAddHeat : BasicAbAction
{
    [Header("产热行为")]
    //产生热量的特效
    [Tooltip("产热特效")]
    public GameObject GetHeatEffectPre;
    //作用多少的热量
    [Tooltip("作用数据类型")]
    public TypeOfAddHeatValue AddHeatVType;
    public enum TypeOfAddHeatValue
    {
        GetFullHeat,
        ByRate,
        ByFixedV,
        GetOverHeat,
        GetSuperHeat,
    }

    [Tooltip("作用数值")]
    public float EffectValue;
    [Tooltip("实际增量受额外数据影响")]
    [SerializeField] protected string m_EffectExRate = "";
    protected float FinalValue;

    protected override bool CheckSpecificExtraCond()
    {
        if (MyPlayer.CurrentWeapon)
        {
            if (MyPlayer.CurrentWeapon.HeatState == BasicWeapon.StateOfHeat.Normal)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        if (GetHeatEffectPre)
        {
            SpawnEffectAttachtoAvaPos(GetHeatEffectPre, MyAvaOwner, 1, TypeOfEffectRenderSort.CoverOwner);
            // FlipOnXAxis receives 1 when the player faces Right and 2 when it faces Left; any
            // other facing leaves the effect unflipped.
            if (m_SpawnedEffectAnim)
            {
                switch (MyPlayer.CharaToward)
                {
                    case BasicAvatar.CharacterToward.Right:
                        m_SpawnedEffectAnim.FlipOnXAxis(1);
                        break;
                    case BasicAvatar.CharacterToward.Left:
                        m_SpawnedEffectAnim.FlipOnXAxis(2);
                        break;
                }
            }
        }
        
        switch (AddHeatVType)
        {
            case TypeOfAddHeatValue.ByRate:
                // ByRate treats EffectValue as a fraction of MaxHeat, e.g. MaxHeat 100 and
                // EffectValue 0.25 give 25.
                FinalValue = MyPlayer.CurrentWeapon.MaxHeat * EffectValue;
                break;
            case TypeOfAddHeatValue.GetFullHeat:
                FinalValue = MyPlayer.CurrentWeapon.MaxHeat;
                break;
            case TypeOfAddHeatValue.ByFixedV:
                FinalValue = EffectValue;
                break;
            case TypeOfAddHeatValue.GetOverHeat:
                // GetOverHeat adds one more than the remaining headroom, so heat goes past the
                // maximum: MaxHeat 100 and CurHeatValue 70 give 31. While the weapon is in
                // OverHeat or Recovering, the method returns without adding any heat.
                if (MyPlayer.CurrentWeapon.HeatState == BasicWeapon.StateOfHeat.OverHeat || MyPlayer.CurrentWeapon.HeatState == BasicWeapon.StateOfHeat.Recovering)
                {
                    return;
                }
                else
                {
                    FinalValue = MyPlayer.CurrentWeapon.MaxHeat - MyPlayer.CurrentWeapon.CurHeatValue +1;
                }
                break;
            // GetSuperHeat computes the same amount as GetOverHeat and exits early in the same
            // way.
            case TypeOfAddHeatValue.GetSuperHeat:
                if (MyPlayer.CurrentWeapon.HeatState == BasicWeapon.StateOfHeat.OverHeat || MyPlayer.CurrentWeapon.HeatState == BasicWeapon.StateOfHeat.Recovering)
                {
                    return;
                }
                else
                {
                    FinalValue = MyPlayer.CurrentWeapon.MaxHeat - MyPlayer.CurrentWeapon.CurHeatValue + 1;
                }
                break;
        }

        if(m_EffectExRate != "")
        {
            FinalValue = FinalValue * PlayerExtraData.GetValueNode<float>(m_EffectExRate).NodeValue;
        }

        MyPlayer.CurrentWeapon.IncreaseHeat(FinalValue);
    }
}
