/*
 * Shows a talent's level as a row of pooled dots, with one base image per level and a lit image
 * parented under each. InitLvPointGroup first returns earlier images to the scene UI pool. It then
 * spawns pairs up to the talent box's PAbMaxLevel and starts hidden at level 0. UpdateLvPointLitUp
 * lights the first N dots, UpdateLvPointAlpha fades both layers, and RecyclePoint returns the
 * images to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TalentLvPointGroup : MonoBehaviour
{
    [Tooltip("Lv点 底部图片组父节点")]
    public Transform LvPointImgParent;
    [Tooltip("底部图片Pre")]
    public GameObject BottomImgPre;
    [Tooltip("点亮图片Pre")]
    public GameObject LitImgPre;
    protected List<Image> ButtomImgList = new List<Image>();
    public List<Image> LitImgList = new List<Image>();
    protected BasicTalentPAbBoxUI MyTalentBox;
    protected int MaxLvCount;
    protected int CurLv;

    public void InitLvPointGroup(BasicTalentPAbBoxUI talentBox)
    {
        //  回收原来的所有物体
        for (int i = 0; i < LitImgList.Count; i++)
        {
            // IsSpawned skips instances the pool no longer counts as spawned, such as those
            // already returned by RecyclePoint.
            if (MainLevelScene.Instance.UIPool.IsSpawned(LitImgList[i].transform))
            {
                MainLevelScene.Instance.UIPool.Despawn(LitImgList[i].transform);
            }
        }
        for (int i = 0; i < ButtomImgList.Count; i++)
        {
            if (MainLevelScene.Instance.UIPool.IsSpawned(ButtomImgList[i].transform))
            {
                MainLevelScene.Instance.UIPool.Despawn(ButtomImgList[i].transform);
            }
        }


        MyTalentBox = talentBox;
        MaxLvCount = MyTalentBox.PAbMaxLevel;
        ButtomImgList.Clear();
        for (int i = 0; i < MaxLvCount; i++)
        {
            // Base images are spawned first because each lit image is parented under the base
            // image of the same index.
            Transform tempTs1 = MainLevelScene.Instance.UIPool.Spawn(BottomImgPre);
            tempTs1.SetParent(LvPointImgParent);
            tempTs1.localPosition = Vector3.zero;
            tempTs1.localScale = Vector3.one;
            ButtomImgList.Add(tempTs1.GetComponent<Image>());
        }
        LitImgList.Clear();
        for (int i = 0; i < MaxLvCount; i++)
        {
            Transform tempTs2 = MainLevelScene.Instance.UIPool.Spawn(LitImgPre);
            tempTs2.SetParent(ButtomImgList[i].transform);
            tempTs2.localPosition = Vector3.zero;
            tempTs2.localScale = Vector3.one;
            // Lit images start off; nothing lights until UpdateLvPointLitUp runs.
            tempTs2.gameObject.SetActive(false);
            LitImgList.Add(tempTs2.GetComponent<Image>());
        }

        CurLv = 0;
        // The whole row stays hidden until a level above 0 is shown.
        LvPointImgParent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Lights dots 0 to LvIndex-1, so LvIndex 2 of 5 lights two dots and turns off three. A value
    /// of 0 or less hides the row and clears every dot, and a value above MaxLvCount lights them
    /// all.
    /// </summary>
    public void UpdateLvPointLitUp(int LvIndex)
    {
        if (LvIndex > 0)
        {
            LvPointImgParent.gameObject.SetActive(true);
            for (int i = 0; i < MaxLvCount; i++)
            {
                if (i <= LvIndex - 1)
                {
                    LitImgList[i].gameObject.SetActive(true);
                }
                else
                {
                    LitImgList[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            LvPointImgParent.gameObject.SetActive(false);
            for (int i = 0; i < MaxLvCount; i++)
            {
                LitImgList[i].gameObject.SetActive(false);
            }
        }
        CurLv = LvIndex;
    }

    public void CloseLvPoint()
    {
        LvPointImgParent.gameObject.SetActive(false);
    }

    /// <summary>
    /// 刷新 ”亮灯点“ 和 ”灯座“ 的透明度
    /// </summary>
    /// <param name="targetAlpha"></param>
    public void UpdateLvPointAlpha(float targetAlpha)
    {
        // Only alpha changes; the RGB of each image is kept.
        for (int i = 0; i < LitImgList.Count; i++)
        {
            LitImgList[i].color = new Color(LitImgList[i].color.r, LitImgList[i].color.g, LitImgList[i].color.b, targetAlpha);
        }
        for (int i = 0; i < ButtomImgList.Count; i++)
        {
            ButtomImgList[i].color = new Color(ButtomImgList[i].color.r, ButtomImgList[i].color.g, ButtomImgList[i].color.b, targetAlpha);
        }
    }

    /// <summary>
    /// Loops over the base list's count and indexes the lit list with the same i, relying on
    /// InitLvPointGroup building both lists to equal length.
    /// </summary>
    public void RecyclePoint()
    {
        for (int i = 0; i < ButtomImgList.Count; i++)
        {
            if (MainLevelScene.Instance.UIPool.IsSpawned(ButtomImgList[i].transform))
            {
                MainLevelScene.Instance.UIPool.Despawn(ButtomImgList[i].transform);
            }
            if (MainLevelScene.Instance.UIPool.IsSpawned(LitImgList[i].transform))
            {
                MainLevelScene.Instance.UIPool.Despawn(LitImgList[i].transform);
            }
        }
    }
}
