/*
 * Each frame, stretches a sprite so its width equals the distance to the assigned end transform
 * and turns it toward that transform. Despawning resets the width to 0.
 */
using UnityEngine;

public class WireScaleEffect : EffectAnimObj
{
    protected Transform TargetPos;
    protected float Dis;
    protected Vector3 EffectToward;

    public override void OnDespawned()
    {
        base.OnDespawned();
        MySprite.size = new Vector2(0, MySprite.size.y);
    }

    public void GetWireData(Transform endP)
    {
        TargetPos = endP;
    }

    protected override void Update()
    {
        base.Update();
        // With no end point assigned, the sprite keeps its current width and direction.
        if (TargetPos)
        {
            Dis = Vector3.Distance(transform.position, TargetPos.position);
            MySprite.size = new Vector2(Dis, MySprite.size.y);

            EffectToward = (TargetPos.position - transform.position).normalized;
            SetEffectToward(EffectToward);
        }
    }
}
