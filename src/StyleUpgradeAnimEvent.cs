/*
 * Tells the linked button its unlock finished, either via OnUnlockComplete or, on disable while
 * the unlock Animator runs, after resetting that Animator.
 */
using UnityEngine;

public class StyleUpgradeAnimEvent : MonoBehaviour
{
    [Tooltip("关联按钮")] public BtnStyleUpgrade RelStyleBtn;
    [Tooltip("解锁特效")] public Animator UnlockEffect;

    private void OnDisable()
    {
        // An enabled Animator here means the unlock was interrupted and still needs reporting.
        if (UnlockEffect.enabled)
        {
            UnlockEffect.Rebind();
            UnlockEffect.enabled = false;
            gameObject.SetActive(false);
            RelStyleBtn.OnUnlockComplete();
        }

    }

    public void OnUnlockComplete()
    {
        RelStyleBtn.OnUnlockComplete();
    }
}
