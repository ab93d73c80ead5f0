/*
 * Plays an opening sequence. After a one-second delay the curtain is fully opaque, the first
 * slogan types out, and then its scene sprite appears while the curtain fades away, with the
 * slogan fading shortly after. The public ReadyToEnterScene02 fades the curtain back in and hides
 * the first sprite once it is opaque. About 0.8 seconds later it runs the same slogan-and-reveal
 * chain for the second scene. Each step starts the next through tween completion callbacks and
 * coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OPManager : MonoBehaviour
{
    [Header("Option")]
    [Tooltip("标语弹出动画持续时间")] public float SloganTwTime = 1.5f;
    [Tooltip("标语等待时间")]       public float SloganWaitingTime = 1f;
    [Tooltip("场景提前预备的时间差")] public float DeltaTime = 0.15f;
    [Tooltip("1、2转场时间")] public float SwitchSceneTime = 1.2f;

    [Tooltip("标语Text")] public Text SloganText;
    [Tooltip("幕布")] public SpriteRenderer CurtainSprite;
    [Tooltip("")] public Animator SceneAnim;

    public GameObject Scene01Sprite;
    public GameObject Scene02Sprite;

    private Tweener m_SloganTw01;
    private Tweener m_SloganTw02;
    
    private void Start()
    {
        StartCoroutine(DelayOpening());
    }

    void Update()
    {
        
    }
    
    IEnumerator DelayOpening()
    {
        InitComponents();
        yield return new WaitForSeconds(1f);
        
        SetSlogan(1);
    }

    private string Slogan01 = "The closer intelligent machines get to humans, the more fearful humans become.";
    private string Slogan02 = "An organization called 'AWC' think intelligent machines \ndon't deserve independent consciousness.";


    //初始化组件
    private void InitComponents()
    {
        CurtainSprite.gameObject.SetActive(true);
        CurtainSprite.color = new Color(1,1,1,1);
        SloganText.text = "";
        
        Scene01Sprite.SetActive(false);
        Scene02Sprite.SetActive(false);
    }

    //设置标语
    private void SetSlogan(int index)
    {
        SloganText.text = "";
        // The text fades back to full alpha in 0.3 s, so it is visible again after an earlier
        // slogan faded it to zero.
        SloganText.DOFade(1f, 0.3f);
        // Any index other than 1 or 2 leaves the text blank, with no follow-up step.
        switch (index)
        {
            case 1:
                SloganText.DOText(Slogan01, SloganTwTime).SetEase(Ease.Linear).OnComplete(()=>
                {
                    StartCoroutine(DelayShowSceneSprite(1));
                });
                break;
            case 2:
                SloganText.DOText(Slogan02, SloganTwTime).SetEase(Ease.Linear).OnComplete(()=>
                {
                    StartCoroutine(DelayShowSceneSprite(2));
                });
                break;
        }
    }

    //延迟展示场景
    private IEnumerator DelayShowSceneSprite(int index)
    {
        // With the default SloganWaitingTime of 1, the sprite appears 0.2 s after typing ends.
        yield return new WaitForSeconds(SloganWaitingTime * 0.2f);

        switch (index) {
            case 1:
                Scene01Sprite.SetActive(true);
                break;
            case 2:
                Scene02Sprite.SetActive(true);
                break;
        }

        CurtainSprite.DOFade(0f,SloganWaitingTime);
        // DeltaTime staggers the slogan fade behind the curtain fade; with the defaults the gap is
        // 0.15 s.
        yield return new WaitForSeconds(DeltaTime);
        SloganText.DOFade(0f,0.5f);
    }
    
    public void ReadyToEnterScene02()
    {
        StartCoroutine(DelayToEnterScene02());
    }

    private IEnumerator DelayToEnterScene02()
    {
        CurtainSprite.DOFade(1f, SwitchSceneTime).OnComplete(() =>
        {
            Scene01Sprite.SetActive(false);
        });
        
        yield return new WaitForSeconds(0.8f);
        SetSlogan(2);
    }
}
