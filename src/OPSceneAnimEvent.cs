using UnityEngine;
/// <summary>
/// opscene场景下的动画事件类
/// </summary>
public class OPSceneAnimEvent : MonoBehaviour
{
    /// <summary>
    /// Assign in the Inspector; the scene-transition event forwards to it.
    /// </summary>
    public OPManager OPMng;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// 从OP场景转移至第二OP场景
    /// </summary>
    public void ReadyToEnterOPScene02()
    {
        OPMng.ReadyToEnterScene02();
    }

}
