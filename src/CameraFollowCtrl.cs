/*
 * Eases this transform toward a given target with SmoothDamp each time CameraFollow is called. It
 * skips a null target, a controller that bans following, and any state other than ongoing.
 */
using UnityEngine;

public class CameraFollowCtrl : MonoBehaviour
{
    [Tooltip("")]
    public CameraController MyCamController;

    /// <summary>
    /// SmoothDamp's running speed, kept between calls.
    /// </summary>
    private Vector3 velocity = Vector3.zero;
    public float SmoothTime = 0.2f;
    [HideInInspector]
    public Transform FollowTrans;

    // Start is called before the first frame update
    void Start()
    {

    }

    void LateUpdate()
    {

    }

    public void CameraFollow(Transform target)
    {
        if (target == null)
        {
            return;
        }
        if (!MyCamController.CanFollowPlayer)
        {
            return;
        }
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }

        transform.position = Vector3.SmoothDamp(transform.position, target.position, ref velocity, SmoothTime);
    }
}
