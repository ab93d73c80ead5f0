/*
 * Shows the current weapon's heat on two fill images, one raw and one scaled from a base offset;
 * InitWeaponHUD must set the player before UpdateHeatHUD is called.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class PlayerWeaponBattleHUD : MonoBehaviour {

    [Tooltip("")]public GameObject BaseHUD;
    [Tooltip("热量比率基础偏移")]public float HeatRateOffsetValue=0.6f;
    [Tooltip("热量比率修正")]public float HeatRateFixRate=1.1f;
    [Tooltip("")]public Image HeatHUD;
    [Tooltip("")]public Image HeatPin;
    Player MyPlayer;
    void Start()
    {
        HeatHUD.fillAmount = 0.6f;
        HeatPin.fillAmount = 0;
    }
    public void InitWeaponHUD(Player p)
    {
        MyPlayer = p;
    }
    public void UpdateHeatHUD()
    {
        if (MyPlayer.CurrentWeapon)
        {
            // Offset 0.6, correction 1.1 and heat 0.5 give 0.6 + 0.5 * 0.4 * 1.1 = 0.82; full heat
            // gives 1.04, which fillAmount clamps to 1.
            HeatHUD.fillAmount =HeatRateOffsetValue+ MyPlayer.CurrentWeapon.CurHeatRate*(1f-HeatRateOffsetValue)*HeatRateFixRate;
            HeatPin.fillAmount = MyPlayer.CurrentWeapon.CurHeatRate ;
        }
        else
        {
            HeatHUD.fillAmount = 0;
            HeatPin.fillAmount = 0;
        }
        
    }
    public void ClearHUDHeat()
    {
        HeatHUD.fillAmount = 0;
        HeatPin.fillAmount =0;
    }
}
