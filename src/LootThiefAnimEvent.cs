/// <summary>
/// After the base setup, caches the owner's LootBoxThief component and forwards the
/// fail-animation-end hook to it.
/// </summary>
public class LootThiefAnimEvent : EnemyAnimEvent
{
    
    protected LootBoxThief MyThief;
    public override void Init(Enemy e)
    {
        base.Init(e);
        MyThief = Owner.GetComponent<LootBoxThief>();
    }

    public void AfterFailAnimEnd()
    {
        MyThief.AfterFailAnimEnd();
    }
}
