using UnityEngine;
/// <summary>
/// 龙息炸弹动画事件类
/// </summary>
public class DragonBombAnimEvent : GizmosAnimEvent
{
    /// <summary>
    /// Hidden in the Inspector and assigned in code; every event below forwards to it.
    /// </summary>
    [HideInInspector]
    public GizDragonBomb MyDragonBomb;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void EnterWaitingState()
    {
        MyDragonBomb.EnterWaitingState();
    }

    public void SpawnMeleePro()
    {
        MyDragonBomb.SpawnMeleePro();
    }
    public void EndMeleePro()
    {
        MyDragonBomb.EndMeleePro();
    }
}
