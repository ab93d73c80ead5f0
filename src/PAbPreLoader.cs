/*
 * Loads every Addressables GameObject that carries both the "PAb" and "Prefab" labels once at
 * startup and serves them by prefab name. Awake sets the shared instance and Start begins the
 * loading coroutine. GetPAbPre returns null until loading finishes, or when no loaded prefab has
 * that name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class PAbPreLoader : MonoBehaviour
{
    protected static PAbPreLoader m_Ins;

    protected string m_PrefabLab = "Prefab";
    protected string m_PAbTag = "PAb";
    protected Dictionary<string, GameObject> m_PAbDic = new Dictionary<string, GameObject>();

    private void Awake()
    {
        m_Ins = this;
    }

    private void Start()
    {
        StartCoroutine(LoadPAb());
    }

    public static GameObject GetPAbPre(string pabName)
    {
        if (m_Ins.m_PAbDic.ContainsKey(pabName))
        {
            return m_Ins.m_PAbDic[pabName];
        }
        else
            return null;
    }

    private IEnumerator LoadPAb()
    {
        // Intersection keeps only assets that carry both labels; the per-asset callback does
        // nothing.
        AsyncOperationHandle<IList<GameObject>> loader = Addressables.LoadAssetsAsync<GameObject>(
            new string[] { m_PAbTag, m_PrefabLab }.AsEnumerable(),
            obj => { },
            Addressables.MergeMode.Intersection);
        yield return loader;

        IList<GameObject> prefabs = loader.Result;
        for (int i = 0; i < prefabs.Count; i++)
        {
            // When prefab names repeat, the first one in the result list is kept.
            if (!m_PAbDic.ContainsKey(prefabs[i].name))
            {
                m_PAbDic.Add(prefabs[i].name, prefabs[i]);
            }
        }
    }
}
