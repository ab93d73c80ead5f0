/*
 * Collects the scenery objects of one room area from designer-assigned parent transforms so they
 * can be render-sorted or animated. AssignRenderSortObj rebuilds both lists from scratch on each
 * call. It takes every direct child of each listed parent. Sortable children are also told which
 * dungeon room they belong to, using MyDungRoom, so that field must be set before the call.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangableRoomArea : MonoBehaviour
{
    [HideInInspector]
    public DungeonRoom MyDungRoom;
    [Tooltip("原始的需排序杂物父节点")]
    public List<Transform> OriSortGizParentGroup;//原始的需排序杂物父节点
    [Tooltip("原始场景带动画的杂物父节点")]
    public List<Transform> OriAnimedGizParentGroup;//原始场景带动画的杂物父节点

    [HideInInspector]
    public List<BasicObj> NeedRenderSortObjList = new List<BasicObj>();
    [HideInInspector]
    public List<BasicGizmos> AreaAnimedGizmosList = new List<BasicGizmos>();

    [SerializeField]
    [Tooltip("")]
    protected AREA_DIRECTION AreaDirection;
    public enum AREA_DIRECTION {
        UNMARK,
        UP,
        DOWN,
        LEFT,
        RIGHT
    }

    protected virtual void OnSpawned() {
    }
    //刷新需排序杂物及动画杂物
    public virtual void AssignRenderSortObj() {
        // Clearing first keeps repeated calls from piling up duplicate entries.
        NeedRenderSortObjList.Clear();
        AreaAnimedGizmosList.Clear();
        //设置需排序杂物
        if (OriSortGizParentGroup.Count > 0) {
            for (int j = 0; j < OriSortGizParentGroup.Count; j++) {
                for (int i = 0; i < OriSortGizParentGroup[j].childCount; i++) {
                    // Only direct children of each parent are added; objects nested deeper are not
                    // walked.
                    NeedRenderSortObjList.Add(OriSortGizParentGroup[j].GetChild(i).GetComponent<BasicObj>());
                    OriSortGizParentGroup[j].GetChild(i).GetComponent<BasicObj>().AssignRelativeRoom(MyDungRoom);
                }
            }
        }
        //设置动画杂物
        if (OriAnimedGizParentGroup.Count > 0) {
            for (int j = 0; j < OriAnimedGizParentGroup.Count; j++) {
                for (int i = 0; i < OriAnimedGizParentGroup[j].childCount; i++) {
                    // Animated children are only listed here and are not bound to the room, unlike
                    // the sortable ones above.
                    AreaAnimedGizmosList.Add(OriAnimedGizParentGroup[j].GetChild(i).GetComponent<BasicGizmos>());
                }
            }
        }
    }

    protected virtual void Start() {
    }

    protected virtual void Update() {
    }
}
