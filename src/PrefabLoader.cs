/*
 * Holds one Addressables prefab reference, starts loading it in Awake and exposes the loaded asset
 * through TrackRadarPre.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class PrefabLoader : MonoBehaviour
{
    [HideInInspector] public static PrefabLoader Ins;

    [SerializeField] protected AssetReferenceGameObject m_TrackRadarPre;
    public static GameObject TrackRadarPre
    {
        // Gives null until the async load completes, because Asset is unset before then.
        get { return Ins.m_TrackRadarPre.Asset as GameObject; }
    }

    private void Awake()
    {
        Ins = this;
        m_TrackRadarPre.LoadAssetAsync();
    }
}
