/*
 * An animation event that hides the HP bar by deactivating its object.
 */
using UnityEngine;

public class EnemyHPBarAnimEvent : MonoBehaviour
{

    public void CloseEffect()
    {
        gameObject.SetActive(false);
    }
}
