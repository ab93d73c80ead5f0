using UnityEngine;

namespace Projectile
{
    //发射物的尾迹物体（挂在尾迹预制体上作标记）
    public class ProTrailObj : MonoBehaviour
    {
    }
}
