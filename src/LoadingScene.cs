/*
 * Waits until the preloaded data reports it is ready to enter the dungeon, then starts loading the
 * target scene asynchronously. The coroutine is started from Start, and Awake stores this instance
 * in a static field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour
{
    [Tooltip("")]
    public string TargetSceneName= "MainLevel";
    [Tooltip("")]
    public SceneCurtainCtrl CurtainCtrl;

    [SerializeField] protected static AutoQuitTip m_AutoQuitTip;
    public static AutoQuitTip QuitTip {
        get{ return m_AutoQuitTip; }
    }

    protected static LoadingScene m_Ins;


    private void Awake()
    {
        m_Ins= this;
    }
    
    void Start()
    {
        StartCoroutine(LoadMainLevel());
    }

    AsyncOperation LoadingSceneAsync;




    protected IEnumerator LoadMainLevel()
    {

        yield return null;

        while(true)
        {
            // This check runs once per frame, and a null preload instance only means waiting
            // another frame.
            if (DataPreLoad.InsPreData!=null && DataPreLoad.InsPreData.IsDataLoadReadyToEnterDungeon())
            {
                LoadingSceneAsync = SceneManager.LoadSceneAsync(TargetSceneName);
                break;
            }
            yield return null;
        }
    }


    // 制作加载界面 
    [SerializeField] protected GameObject m_GenTips;
    [SerializeField] protected Animator m_GenIcon;
    [SerializeField] protected RuntimeAnimatorController m_ChinaVerGenIcon;







}
