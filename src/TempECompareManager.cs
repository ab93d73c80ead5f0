/*
 * Shows a small comparison box above an equipment item in the scene. SpawnSimpleDataBox picks a
 * pooled prefab by equipment type and pairs the item with the player's equipped item of that type.
 * It places the box at the world point 3 units above the item, converted into this transform's UI
 * space, and stores the box on the item. DespawnSimpleDataBox returns that box to the pool and
 * clears the reference. The pool is taken from MainLevelScene in Start, so spawning needs Start to
 * have run.
 */
using UnityEngine;
using PathologicalGames;

public class TempECompareManager : MonoBehaviour
{
    protected SpawnPool MyUIPool;
    /// <summary>
    /// Holds only the most recent spawn; each item keeps its own box through RelativeSimpleDataBox.
    /// </summary>
    protected GameObject EDataBox;

    [Tooltip("")]
    public GameObject ArmorSimpleDataBoxPre;
    [Tooltip("")]
    public GameObject CoreSimpleDataBoxPre;
    [Tooltip("")]
    public GameObject EngineSimpleDataBoxPre;
    [Tooltip("")]
    public GameObject WeaponSimpleDataBoxPre;

    void Start() 
    {
        MyUIPool = MainLevelScene.Instance.UIPool;
    }
   
    public void SpawnSimpleDataBox(Equipment relativeE)
    {
        // calculate the ui position in the UI contrainer
        Vector3 uiPos = UIManager.UIMInstance.ConvertWPosToUIScreenLPos(this.transform,
                        relativeE.transform.position + new Vector3(0, 3f, 0));

        Equipment playerE = null;
        // Only the four listed types spawn a box and choose the player's item to compare against.
        switch (relativeE.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Armor:
                {
                    EDataBox = MyUIPool.Spawn(ArmorSimpleDataBoxPre).gameObject;
                    playerE = MainLevelScene.PlayerSc.ArmorMode;
                }
                break;
            case Equipment.EquipmentType.Core:
                {
                    EDataBox = MyUIPool.Spawn(CoreSimpleDataBoxPre).gameObject;
                    playerE = MainLevelScene.PlayerSc.CoreMode;
                }
                break;
            case Equipment.EquipmentType.Engine:
                {
                    EDataBox = MyUIPool.Spawn(EngineSimpleDataBoxPre).gameObject;
                    playerE = MainLevelScene.PlayerSc.EngineMode;
                }
                break;
            case Equipment.EquipmentType.Weapon:
                {
                    EDataBox = MyUIPool.Spawn(WeaponSimpleDataBoxPre).gameObject;
                    playerE = MainLevelScene.PlayerSc.CurrentWeapon;
                }
                break;
        }
        // Passing false keeps the pooled box's local values under the new parent, and the scale is
        // then set to one so that no scale from earlier use remains.
        EDataBox.transform.SetParent(transform, false);
        EDataBox.transform.localScale = Vector3.one;
        // uiPos was worked out before the spawn, from the item's position plus 3 on y.
        EDataBox.GetComponent<RectTransform>().anchoredPosition =
            uiPos;//set its position

        // Stored on the item so that DespawnSimpleDataBox can find this exact box later.
        relativeE.RelativeSimpleDataBox = EDataBox;

        EDataBox.GetComponent<ESimpleDataInScene>().AssignBoxData(relativeE, playerE);
    }

    public void DespawnSimpleDataBox(Equipment targetE)
    {
        // A second call for the same item returns here, because the reference is cleared after the
        // first despawn.
        if (targetE.RelativeSimpleDataBox == null)
            return;
        MyUIPool.Despawn(targetE.RelativeSimpleDataBox.transform);
        targetE.RelativeSimpleDataBox = null;
    }
}
