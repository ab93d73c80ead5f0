/*
 * Holds a corridor built from road units and stretches its wall colliders to the corridor's
 * length. ExpandWallCollider scales each wall along x or y according to ExpandType. The link data
 * records which room and position the road starts from. OnDespawned resets the list, the expand
 * count and the minimap link so the object can be reused.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadGroup : MonoBehaviour
{
    public List<RoadUnit> RoadUnitList;
    public Transform RoadUnitParent;
    public TypeOfExpand ExpandType;
    [HideInInspector]
    public int ExpandTimes = 1;
    public List<Collider> WallColliderList;
    [Tooltip("小地图缩略图Prefab")]
    public GameObject LMRoadPrefab;
    [HideInInspector]
    public LittleMapRoad MyLMRoad;

    [HideInInspector]
    public int[] LinkStartRoomSortIndex;
    [HideInInspector]
    public int LinkStartPosIndex;

    public enum TypeOfExpand {
        Horizontal,
        Vertical
    }

    public void OnSpawned() {
    }

    public void OnDespawned() {
        // Only the list is cleared; the RoadUnit objects themselves are left untouched.
        RoadUnitList.Clear();
        ExpandTimes = 1;
        MyLMRoad = null;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void AssignRelativeData(int[] roomSortIndex, int linkPosIndex) {
        // Arrays are reference types, so this keeps the caller's array rather than a copy.
        LinkStartRoomSortIndex = roomSortIndex;
        LinkStartPosIndex = linkPosIndex;
    }

    public void ExpandWallCollider(int expandTimes) {
        ExpandTimes = expandTimes;
        for (int i = 0; i < WallColliderList.Count; i++) {
            switch (ExpandType) {
                case TypeOfExpand.Horizontal:
                    // Scale is set outright, not multiplied: expandTimes 3 gives a horizontal wall
                    // a local scale of (3, 1, 1) whatever it was before.
                    WallColliderList[i].transform.localScale = new Vector3(expandTimes, 1f, 1f);
                    break;
                case TypeOfExpand.Vertical:
                    WallColliderList[i].transform.localScale = new Vector3(1f, expandTimes, 1f);
                    break;
            }
        }
    }

    public void AssignLMRoad(LittleMapRoad lmr) {
        MyLMRoad = lmr;
    }
}
