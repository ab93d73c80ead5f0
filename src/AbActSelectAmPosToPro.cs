/*
 * Fires projectiles from the positions of randomly chosen player drones. ExecuteAction draws up to
 * SelectAmNum distinct drones. It then either launches from all of them in one pass or starts a
 * coroutine that launches one at a time with random pauses. Each launch goes through LaunchProAct,
 * and the spawned projectile is moved onto its drone afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 随机选择目前无人机位置用于发射Projectile
/// </summary>
public class AbActSelectAmPosToPro : BasicAbAction
{
    [Header("随机选择现有无人机位置来发射Pro")] [Tooltip("选择无人机数量")]
    public int SelectAmNum = 1;

    /// <summary>
    /// Capped at the number of drones the player has when ExecuteAction runs.
    /// </summary>
    protected int actualSelectAmNum;

    [Tooltip("发射Pro的Action")]
    public AbActLaunchSinglePro LaunchProAct;

    [Tooltip("发射Pro方式")] public TypeOfLaunch LaunchType;

    [Tooltip("最大随机间隔时间")]
    public float BreakRandomTimeMax = 0.6f;

    protected float BreakTime;

    protected List<Automata> SelectedAmList = new List<Automata>();

    public enum TypeOfLaunch
    {
        AllAtOnce,
        ByRandomBreakTime
    }


    public override void TotalInitAbAction(BasicAbility ba)
    {
        base.TotalInitAbAction(ba);
        // The launch action is initialised with the same ability so it can be triggered from here.
        LaunchProAct.TotalInitAbAction(ba);
    }


    protected override bool CheckSpecificExtraCond()
    {
        bool result = false;
        if (MyPlayer && MyPlayer.MyAutomataList.Count > 0) // 拥有无人机
        {
            result = true;
        }

        return result;
    }


    protected override void ExecuteAction()
    {
        if (MyPlayer.MyAutomataList.Count < SelectAmNum)
        {
            actualSelectAmNum = MyPlayer.MyAutomataList.Count;
        }
        else
        {
            actualSelectAmNum = SelectAmNum;
        }
        
        
        // 从无人机列表中随机选择几个
        
        
        
        
        // 生成编号list，避免重复抽选
        SelectedAmList.Clear();
        List<int> selectedNumList = new List<int>();
        List<int> allNumList = new List<int>();
        int tmpSelectedNum;
        for (int i = 0; i < MyPlayer.MyAutomataList.Count; i++)
        {
            allNumList.Add(i);
        }
        
        for (int i = 0; i < actualSelectAmNum; i++)
        {
            // Draws without replacement. With 4 drones and 2 to pick, allNumList starts as 0–3;
            // drawing 2 leaves 0, 1, 3, so the second draw cannot pick 2 again.
            tmpSelectedNum = allNumList[Random.Range(0, allNumList.Count)]; // 最大值包含无人机总数（都可不用-1）
            selectedNumList.Add(tmpSelectedNum);
            allNumList.Remove(tmpSelectedNum);
        }
        
        for (int i = 0; i < selectedNumList.Count; i++) // 用选中值获取无人机，确保不使用的处理
        {
            SelectedAmList.Add(MyPlayer.MyAutomataList[selectedNumList[i]]);
        }
        
        switch (LaunchType)
        {
            case TypeOfLaunch.AllAtOnce:
                LaunchAllProAtOnce();
                break;
            case TypeOfLaunch.ByRandomBreakTime:
                StartCoroutine(LaunchProOneByOne());
                break;
        }
    }


    /// <summary>
    ///  产生Projectile，全部无人机发射时使用
    /// </summary>
    protected void LaunchAllProAtOnce()
    {
        for (int i = 0; i < SelectedAmList.Count; i++)
        {
            LaunchProAct.ReadyToExeAction();
            // Moved only if the launch produced a projectile; it is repositioned after spawning,
            // so it starts from the drone's position.
            if (LaunchProAct.SpawnedPro)
            {
                LaunchProAct.SpawnedPro.transform.position = SelectedAmList[i].transform.position;
            }
        }
    }


    /// <summary>
    /// 产生Projectile，逐个无人机发射时使用
    /// </summary>
    /// <returns></returns>
    protected IEnumerator LaunchProOneByOne()
    {
        for (int i = 0; i < SelectedAmList.Count; i++)
        {
            // Drones that left the player's list during earlier pauses are skipped, and a skip
            // adds no pause.
            if (MyPlayer.MyAutomataList.Contains(SelectedAmList[i])) // 无人机最终发射前，检测无人机是否仍存在
            {
                LaunchProAct.ReadyToExeAction();
                if (LaunchProAct.SpawnedPro)
                {
                    LaunchProAct.SpawnedPro.transform.position = SelectedAmList[i].transform.position;
                }

                // A pause also follows the last launch, so the coroutine ends up to
                // BreakRandomTimeMax after the final projectile.
                BreakTime = Random.Range(0f, BreakRandomTimeMax);
                yield return new WaitForSeconds(BreakTime);
            }
        }
    }
}
