/*
 * Holds a reference to a projectile and a flag about a rigidbody on the parent, with no logic of
 * its own.
 */
using BehaviorDesigner.Runtime.Tasks;
using Projectile;
using UnityEngine;


/// <summary>
/// 检测碰撞的接口，碰撞信息反馈给持有project的脚本类
/// </summary>
public class ProCollider : MonoBehaviour
{
    [Tooltip("")] public BasicProjectile RelativePro;
    [Tooltip("")] public bool HaveRigOnParent;
}
