/*
 * Ties a collider object to an avatar. InitData caches the avatar as a Player, Enemy or Automata
 * according to its ClassType, then assigns Unity layers. A MainPart detector puts both the avatar
 * and itself on a layer chosen by class, while a BasePoint detector changes only its own layer.
 * The trigger and per-frame callbacks have empty bodies, so this component reacts to no collisions
 * itself.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 自碰撞体侦测器
/// </summary>
public class AvaSelfCollDetecter : MonoBehaviour
{
    public enum TypeOfCollider
    {
        MainPart,
        BasePoint,
    }


    public BasicAvatar RelativeAva;
    [HideInInspector] public Player MyPlayer;
    [HideInInspector] public Enemy MyEnemy;
    [HideInInspector] public Automata MyAm;
    public TypeOfCollider ColliderDetecterType;

    public void InitData(BasicAvatar ava)
    {
        RelativeAva = ava;
        // Only the reference that matches ClassType is filled and the other two stay null, so
        // callers must choose by the same type.
        switch (RelativeAva.ClassType)
        {
            case BasicAvatar.TypeOfClass.Player:
                MyPlayer = RelativeAva.GetComponent<Player>();
                break;
            case BasicAvatar.TypeOfClass.Enemy:
                MyEnemy = RelativeAva.GetComponent<Enemy>();
                break;
            case BasicAvatar.TypeOfClass.Automata:
                MyAm = RelativeAva.GetComponent<Automata>();
                break;
        }

        switch (ColliderDetecterType)
        {
            case TypeOfCollider.MainPart:

                // A class type outside the three listed cases leaves both layers as they were.
                switch (RelativeAva.ClassType)
                {
                    case BasicAvatar.TypeOfClass.Player:
                        RelativeAva.gameObject.layer = 10;
                        this.gameObject.layer = 10;
                        break;
                    case BasicAvatar.TypeOfClass.Enemy:
                        RelativeAva.gameObject.layer = 12;
                        this.gameObject.layer = 12;
                        break;
                    case BasicAvatar.TypeOfClass.Automata:
                        RelativeAva.gameObject.layer = 15;
                        this.gameObject.layer = 15;
                        break;
                }

                break;
            case TypeOfCollider.BasePoint:
                // For a base point the avatar's own layer is not touched.
                this.gameObject.layer = 19;
                break;
        }

        
    }


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        
    }

    private void OnTriggerExit(Collider other)
    {
        
    }
}
