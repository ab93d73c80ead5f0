/*
 * Keeps one persistent loader that, on Awake, starts an Addressables load of every GameObject
 * under the key "Effect" and caches each by its object name. GetEffectObj is a static lookup over
 * that cache: for unknown names, or before the load has delivered an asset, it logs an error and
 * returns null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class EffectLoader : MonoBehaviour
{
    public static EffectLoader InsEffectLoader;

    protected Dictionary<string, GameObject> m_EffectDic = new Dictionary<string, GameObject>();

    private void Awake()
    {
        GameObject.DontDestroyOnLoad(gameObject);
        InsEffectLoader = this;
        StartCoroutine(LoadEffect());
    }

    protected IEnumerator LoadEffect()
    {
        var allsAsyncOperationHandle = Addressables.LoadAssetsAsync<GameObject>("Effect", (obj) =>
        {
            // When assets share a name, the first one delivered is kept.
            if (!m_EffectDic.ContainsKey(obj.name))
            {
                m_EffectDic.Add(obj.name, obj);
            }
        });
        yield return allsAsyncOperationHandle;
    }

    public static GameObject GetEffectObj(string effectObjName)
    {
        if (InsEffectLoader.m_EffectDic.ContainsKey(effectObjName))
            return InsEffectLoader.m_EffectDic[effectObjName];
        Debug.LogError("RETURN NULL EFFECT : " + effectObjName);
        return null;
    }
}
