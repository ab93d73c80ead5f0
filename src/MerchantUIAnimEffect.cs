/*
 * When the animation event fires, returns the parent transform to the UI pool.
 */
using UnityEngine;

public class MerchantUIAnimEffect : MonoBehaviour
{
    public void RecycleSelf()
    {
        UIManager.UIMInstance.UIPool.Despawn(transform.parent);
    }
}
