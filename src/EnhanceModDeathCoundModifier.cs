/// <summary>
/// Each class here implements IEnhanceCountModifier and scales an enhancement's base value by a
/// counter kept for the current run. Five classes multiply by a death count read from
/// DeathLoopManager: the general count or one of its per-stat variants. Two multiply by the curse
/// and event-room counters on EnhanceModuleManager.Instan. One returns the base unchanged only when
/// the general death count is nonzero. For example, a base of 0.05 with three deaths gives 0.15,
/// and with no deaths it gives 0.
/// </summary>
public class EnhanceModDeathCoundModifier : IEnhanceCountModifier
{
    float IEnhanceCountModifier.ModifierProperty(float _baseValue)
    {
        return _baseValue * DeathLoopManager.DeadCountSinceLastCompleteGame;
    }
}
public class EnhanceModDeathCoundModifier_MaxShieldCount : IEnhanceCountModifier
{
    float IEnhanceCountModifier.ModifierProperty(float _baseValue)
    {
        return _baseValue * DeathLoopManager.DeathCountSinceLastCompleteGame_MaxShield;
    }
}
public class EnhanceModDeathCoundModifier_MaxStruct : IEnhanceCountModifier
{
    float IEnhanceCountModifier.ModifierProperty(float _baseValue)
    {
        return _baseValue * DeathLoopManager.DeathCountSinceLastCompleteGame_MaxStruct;
    }
}
public class EnhanceModDeathCountModifier_Dmg : IEnhanceCountModifier
{
    float IEnhanceCountModifier.ModifierProperty(float _baseValue)
    {
        return _baseValue * DeathLoopManager.DeathCountSinceLastCompleteGame_Dmg;
    }
}   
public class EnhanceModDeathCountModifier_MoveSpd : IEnhanceCountModifier
{
    float IEnhanceCountModifier.ModifierProperty(float _baseValue)
    {
        return _baseValue * DeathLoopManager.DeathCountSinceLastCompleteGame_MoveSpd;
    }
}
public class EnhanceModDeathCountNotZeroModifier : IEnhanceCountModifier
{
    float IEnhanceCountModifier.ModifierProperty(float _baseValue)
    {
        // This one gates instead of scaling: a base of 10 returns 10 after 1 death or after 7
        // deaths, and returns 0 when there have been none.
        if (DeathLoopManager.DeadCountSinceLastCompleteGame != 0) return _baseValue;
        else return 0f;
    }
}
public class EnhanceModCurseCountModifier : IEnhanceCountModifier
{
    float IEnhanceCountModifier.ModifierProperty(float _baseValue)
    {
        // The counter goes up once per curse in OnGetCurse and is zeroed in OnPlayerDead, so a
        // base of 2 after 3 curses returns 6.
        return _baseValue * EnhanceModuleManager.Instan.GotCurseThisTime;
    }
}
public class EnhanceModEventRoomCountModifier: IEnhanceCountModifier
{
    float IEnhanceCountModifier.ModifierProperty(float _baseValue)
    {
        return _baseValue * EnhanceModuleManager.Instan.MetEventRoomThisTime;
    }
}
