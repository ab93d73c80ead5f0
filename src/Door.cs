/*
 * Drives a dungeon door through closed and opened states, keeping its Animator, its collider
 * position and its sprite sort order in step. OpenTheDoor and CloseTheDoor only raise Animator
 * bools, while WhenFinishOpen and WhenFinishClose commit the state and reset those bools.
 * SetDoorOpened and SetDoorClosed jump straight to the end state. An open door lifts its collider
 * along local z by m_LiftDis, and closing puts it back. Each frame the door also shows or hides an
 * off-screen direction marker while its cleared room holds the player.
 */
using UnityEngine;

public class Door : BasicObj
{
    [Header("Door")]
    public TypeOfDoor DoorType;
    public DirOfDoor DoorDirectionType;
    public StateOfDoor DoorState;
    [Tooltip("主体Animator")]
    public Animator DoorAnim;
    public GameObject MyColl;
    protected DoorAnimEvent m_AnimEvent;
    protected Vector3 m_collOriginPos;   
    [Tooltip("开门时单个音效")]
    public GameObject OpenSingleSFXPre;
    [Tooltip("关门时单个音效")]
    public GameObject CloseSingleSFXPre;
    [Tooltip("打开后退出排序")]
    public bool OffSortAfterOpen = true;

    [Tooltip("")]
    public GameObject VFX_Open;
    [Tooltip("")]
    public GameObject VFX_Close;


    public enum TypeOfDoor {
        NormalDoor,
        BossDoor
    }
    public enum DirOfDoor {
        Up,
        Down,
        Left,
        Right,
    }
    public enum StateOfDoor {
        Closed,
        Closing,
        Opening,
        Opened
    }

    protected float m_LiftDis = 20f;


    protected GameObject m_PosTip;

    private void Awake() {
        // Gives the animation event component a back reference to this door; this happens only
        // when DoorAnim is assigned.
        if(DoorAnim){ m_AnimEvent = DoorAnim.gameObject.GetComponent<DoorAnimEvent>(); m_AnimEvent.RelativeDoor = this; }
    }

    protected override void Start() {
        base.Start();
        // The collider's starting local position is cached once, and it is the base for both
        // lifting and restoring.
        if(MyColl) { m_collOriginPos = MyColl.transform.localPosition; }
    }

    public void InitDoor() {
        ToggleRenderSort(true);
    }


    public void OpenTheDoor() {
        // Opening a door that is already open or opening snaps it to the finished open state
        // instead of replaying the animation.
        if (DoorState == StateOfDoor.Opened || DoorState == StateOfDoor.Opening) {
            SetDoorOpened();
            return;
        }
        if(DoorAnim) {
            DoorAnim.SetBool("OpenDoor", true);
        }
    }

    public void CloseTheDoor() {
        // A door that is already closing ignores a second close request.
        if (DoorState == StateOfDoor.Closing) {
            return;
        }
        if (DoorState == StateOfDoor.Closed) {
            // A closed door is first forced open so the close starts from the open pose; the
            // collider that call lifts is put back a few lines down.
            SetDoorOpened();
        }
        // Up doors keep their current sort order, and the other three directions go to 501.
        switch (DoorDirectionType) {
            case DirOfDoor.Up:
                break;
            case DirOfDoor.Down:
            case DirOfDoor.Left:
            case DirOfDoor.Right:
                UpdateSpriteRenderSort(501);
                break;
        }
        if (MyColl) {
            MyColl.transform.localPosition = m_collOriginPos;
        }
        if (DoorAnim) {
            DoorAnim.SetBool("CloseDoor", true);
        }
    }

    public void SetDoorOpened() {
        DoorState = StateOfDoor.Opened;
        if (DoorAnim) {
            // Play with normalized time 0 jumps to the start of the "Opened" state on layer 0; the
            // -9 sort order is only applied when an Animator exists.
            DoorAnim.Play("Opened", 0, 0);
            UpdateSpriteRenderSort(-9);
            if(OffSortAfterOpen) {
                ToggleRenderSort(false);
            }
        }
        if (MyColl) {
            // For example, with an origin local z of 0 and m_LiftDis of 20, the collider ends at z
            // 20.
            MyColl.transform.localPosition = m_collOriginPos + new Vector3(0, 0, m_LiftDis);
        }
    }
    public void SetDoorClosed() {
        // Unlike WhenFinishClose, an Up door keeps its sort order here instead of taking -7.
        DoorState = StateOfDoor.Closed;
        switch (DoorDirectionType) {
            case DirOfDoor.Up:
                break;
            case DirOfDoor.Down:
            case DirOfDoor.Left:
            case DirOfDoor.Right:
                UpdateSpriteRenderSort(501);
                break;
        }
        if(DoorAnim) {
            DoorAnim.Play("Closed", 0, 0);
        }
        if(MyColl) {
            MyColl.transform.localPosition = m_collOriginPos;
        }
    }

    protected void Update() {
        CheckIfShowPosTip();
    }

    protected virtual void CheckIfShowPosTip() {
        // Returns early unless the scene's door tip switch is on and the door's room is set, holds
        // the player and is cleared; an early return leaves any existing marker in place.
        if(!MainLevelScene.Instance.ShowDoorTip || !RelativeDungRoom || !RelativeDungRoom.CurIfPlayerInRoom || !RelativeDungRoom.IsCleared) { return; }
        bool cam = BattleInfoShowMng.BIMInstance.MainCamCtrl.CheckWorldPosIfInCamera(transform.position);
        // A marker is spawned once the door leaves the camera view, using the arrow icon for the
        // door's direction.
        if(!cam && m_PosTip == null) {
            GameObject prefab = null;
            switch (DoorDirectionType) {
                case DirOfDoor.Up:
                    prefab = BattleInfoShowMng.BIMInstance.SpawnGenPosTip(gameObject, IconManager.GetIconPre(IconManager.GenPosMark.UpRoad));
                    break;
                case DirOfDoor.Down:
                    prefab = BattleInfoShowMng.BIMInstance.SpawnGenPosTip(gameObject, IconManager.GetIconPre(IconManager.GenPosMark.DownRoad));
                    break;
                case DirOfDoor.Left:
                    prefab = BattleInfoShowMng.BIMInstance.SpawnGenPosTip(gameObject, IconManager.GetIconPre(IconManager.GenPosMark.LeftRoad));
                    break;
                case DirOfDoor.Right:
                    prefab = BattleInfoShowMng.BIMInstance.SpawnGenPosTip(gameObject, IconManager.GetIconPre(IconManager.GenPosMark.RightRoad));
                    break;
            }
            // Keeps an existing marker, otherwise takes the new one; if spawning returned null,
            // the next frame tries again.
            m_PosTip = m_PosTip ? m_PosTip : prefab;
            if(m_PosTip == null) {
                Debug.Log("return null");
            }
        }
        if(cam && m_PosTip != null) {
            // Back in view, the marker is despawned by its owning GameObject and the reference is
            // dropped so it can be spawned again later.
            BattleInfoShowMng.BIMInstance.DespawnGenPosTip(gameObject);
            m_PosTip = null;
        }
    }

    public void CloseDoorPosTip() {
        if(m_PosTip != null) {
            BattleInfoShowMng.BIMInstance.DespawnGenPosTip(gameObject);
            m_PosTip = null;
        }
    }

    public virtual void WhenFinishOpen() {
        // Resets the OpenDoor bool that OpenTheDoor raised.
        DoorState = StateOfDoor.Opened;
        DoorAnim.SetBool("OpenDoor", false);
        if (MyColl) {
            MyColl.transform.localPosition = m_collOriginPos + new Vector3(0, 0, m_LiftDis);
        }
        if(OffSortAfterOpen) {
            ToggleRenderSort(false);
        }
        // The -9 order is applied even when the door has just left render sorting.
        UpdateSpriteRenderSort(-9);
    }

    public virtual void WhenFinishClose() {
        DoorState = StateOfDoor.Closed;
        DoorAnim.SetBool("CloseDoor", false);
        switch (DoorDirectionType) {
            case DirOfDoor.Up:
                // A finished close puts Up doors at -7 and the other directions at 501.
                UpdateSpriteRenderSort(-7);
                break;
            case DirOfDoor.Down:
            case DirOfDoor.Left:
            case DirOfDoor.Right:
                UpdateSpriteRenderSort(501);
                break;
        }
    }

    public void PlayDoorOpenSFX() {
        AudioManager.PlaySoundEffectWithOverride(OpenSingleSFXPre, transform.position);
    }

    public void PlayDoorCloseSFX() {
        AudioManager.PlaySoundEffectWithOverride(CloseSingleSFXPre, transform.position);
    }

    public void PlayDoorOpenVFX() {
        // An effect loaded under the prefab's name takes priority, and the inspector prefab is the
        // fallback.
        GameObject pre = EffectLoader.GetEffectObj(VFX_Open.name);
        pre = pre ? pre : VFX_Open;
        Transform vfx = MainLevelScene.EffectPool.Spawn(pre);
        vfx.SetParent(transform);
        vfx.localPosition = Vector3.zero;
        // 502 is one above the 501 given to closed side doors.
        vfx.GetComponent<EffectAnimObj>().AssignSpriteRenderSort(502);
    }
    public void PlayDoorCloseVFX() {
        GameObject pre = EffectLoader.GetEffectObj(VFX_Close.name);
        pre = pre ? pre : VFX_Close;
        Transform vfx = MainLevelScene.EffectPool.Spawn(pre);
        vfx.SetParent(transform);
        vfx.localPosition = Vector3.zero;
        vfx.GetComponent<EffectAnimObj>().AssignSpriteRenderSort(502);
    }
}
