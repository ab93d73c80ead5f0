using UnityEngine;

/// <summary>
/// Boss房选择界面（UIManager 持有的界面节点）
/// </summary>
public class BossRoomSelector : MonoBehaviour
{
}
