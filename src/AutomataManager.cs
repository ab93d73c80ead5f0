/*
 * Loads automaton rows from a '|'-separated text asset and builds a table of automaton prefabs
 * keyed by AutomataID. It then spawns automata from pools and places virtual ones. Start fills
 * both tables. InitAmManager must run after that and before any spawn or placement call, because
 * it fetches the pools and player those methods use and sets CanWorkFlag, which lets LateUpdate
 * keep this object on the player. Follow-type automata get a pooled anchor under one of three base
 * points; satellite-type ones are reparented onto a ring in AmSatelliteGroup.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using AutomataAbility;


public class AutomataManager : MonoBehaviour 
{
	//无人机信息
	[HideInInspector]
	public Player			MyPlayer;							//自机组件
	protected SpawnPool 	m_AMPool;							//关卡无人机池
	protected SpawnPool 	m_GPCompPool;						//关卡组件池
	[HideInInspector]
	public Automata			SpawnedAMThisTime;
	[HideInInspector]
	public bool				CanWorkFlag						= false;
	private string[][] 		AmDataArray;						//无人机数据orz
	private string[] 		AmLineArray;
	private string[] 		CurAmDataArray;						//当前无人机数组
    private string 			AmDataCSVPath 					= "CSV/BaseData/Automata";
    private Dictionary<int, string[]> AmDataDict 			= new Dictionary<int, string[]>();
    protected Dictionary<int, GameObject> AutomataPrefabDict= new Dictionary<int, GameObject>();
    protected List<GameObject> AutomataPreList				= new List<GameObject>();

    public void ReInitAMMaxNum()
    {
    	CurAMNumLim				= OriAMNumLim;
    }

	public void ChangeAMMaxNum(int effectValue)
    {
    	// Always counts from OriAMNumLim, so effects do not stack through repeated calls: with the
    	// default 30, calling with 5 twice leaves 35, not 40.
    	CurAMNumLim				= OriAMNumLim + effectValue;
    }

	[HideInInspector]
	public int OriAMNumLim									= 30;
	[HideInInspector]
	public int CurAMNumLim;									//当前的无人机空间，可以被效果影响而扩张


	[Tooltip("跟随型AM总组别")]
	public Transform		AttendentAmGroupTrans;
	[Tooltip("跟随锚点空物体")]
	public Transform		FollowAnchorPre;
	[Tooltip("玩家上方跟随基点")]
	public Transform		TopFollowBaseTrans;
	[Tooltip("玩家前方跟随基点")]
	public Transform		FrontFollowBaseTrans;
	[Tooltip("玩家后方跟随基点")]
	public Transform		BackFollowBaseTrans;
	protected Vector3		m_RandomFollowTransLocPos;
	protected Transform		m_FollowAnchor;
	protected float 		TopFollowAreaOffsetX			= 1.2f;
	protected float 		TopFollowAreaOffsetY			= 0.75f;
	protected float 		FrontFollowAreaOffsetX			= 0.6f;
	protected float 		FrontFollowAreaOffsetY			= 0.93f;
	protected float 		BackFollowAreaOffsetX			= 0.6f;
	protected float 		BackFollowAreaOffsetY			= 0.99f;

	[Tooltip("卫星型Am 组")]
	public Transform		AmSatelliteGroup;
	/// <summary>
	/// Number of angle slots on the satellite ring, 360 / m_RandomAnglePerUnit; with 10 degrees per
	/// unit that is 36.
	/// </summary>
	protected int			m_AllocationNumLim;
	protected float			m_RandomAnglePerUnit			= 10f;
	

	public void Start()
    {
		ReadAmCSV(AmDataCSVPath);
        GetAllAmPrefab();
    }

	public void InitAmManager()
	{
		MyPlayer 				= MainLevelScene.PlayerSc;
		m_AllocationNumLim		= (int)(360f / m_RandomAnglePerUnit);
		m_AMPool 				= MainLevelScene.Instance.AutomataPool;
		m_GPCompPool			= MainLevelScene.Instance.GPComponentPool;
		CanWorkFlag 			= true;
		transform.position 		= MainLevelScene.Instance.PlayerObj.transform.position;
		CurAMNumLim 			= OriAMNumLim;
	}

	/// <summary>
	/// When two prefabs share an AutomataID the first in list order is kept. Prefabs without an
	/// Automata component stay out of the table and are then removed from AutomataPreList.
	/// </summary>
	protected void GetAllAmPrefab()
    {
		AutomataPrefabDict.Clear();
		//装填无人机预制体列表
		foreach(GameObject amPre in DataPreLoad.UAVPreList)
		{
			AutomataPreList.Add(amPre);
		}
		List<GameObject> WrongAmList = new List<GameObject>();
		Automata wrongOBJ = null;
        for (int i=0; i<AutomataPreList.Count; i++)
        {
			wrongOBJ = AutomataPreList[i].GetComponent<Automata>();
			if(wrongOBJ)
			{
           		if (AutomataPrefabDict.ContainsKey(wrongOBJ.AutomataID) == false)
           		{
               		AutomataPrefabDict.Add(wrongOBJ.AutomataID, AutomataPreList[i]);
           		}
			}
			else
			{
				WrongAmList.Add(AutomataPreList[i]);
			}
        }
		// Removal happens after the indexed loop so that loop never sees the list shrink under it.
		for(int i=0; i<WrongAmList.Count; i++)
		{
			AutomataPreList.Remove(WrongAmList[i]);
		}
    }

	//玩家死亡
	public void OnPlayerDead()
	{
	}

	void LateUpdate()
	{
		//跟随玩家
		if(CanWorkFlag)
		{
			transform.position 	= MyPlayer.transform.position;
		}
	}

	//生成对应预制体的无人机
    public Automata SpawnAutomataByPrefab<T>(GameObject amPrefab, T summoner)
    {
        // Needs InitAmManager to have run, since m_AMPool and MyPlayer are set there; the
        // automaton is initialised with its summoner before being placed at the player.
        SpawnedAMThisTime		= m_AMPool.Spawn(amPrefab).GetComponent<Automata>();
		SpawnedAMThisTime.InitAutomata<T>(summoner);
		SpawnedAMThisTime.PlaceMeAtAPos(MyPlayer.transform.position);
        return SpawnedAMThisTime;
    }

	//从该界面生成任意ID的无人机
    public Automata SpawnAutomataByID<T>(int amID, T summoner)
    {
        GameObject TarAmPre	 	= null;
		AutomataPrefabDict.TryGetValue(amID, out TarAmPre);
		// An unknown ID logs and returns null instead of spawning, so callers must check the
		// result; CheckIfExistAmID looks only at the CSV table, not at this prefab table.
		if(TarAmPre == null)
		{
			Debug.Log("----! 无该ID的无人机： " + amID);
			return null;
		}
        SpawnedAMThisTime 		= m_AMPool.Spawn(TarAmPre).GetComponent<Automata>();
		SpawnedAMThisTime.InitAutomata<T>(summoner);
		SpawnedAMThisTime.PlaceMeAtAPos(MyPlayer.transform.position);
        return SpawnedAMThisTime;
    }

	//读取文档
	private void ReadAmCSV(string path)
	{
		TextAsset data 				= Resources.Load(path, typeof(TextAsset)) as TextAsset;

		// Splitting on carriage return leaves each later line starting with '\n', which int.Parse
		// accepts as leading whitespace. The loop skips index 0 (the header) and the segment after
		// the final '\r'. A row whose first field is only '\n' is a blank line and is skipped, and
		// a repeated ID makes Dictionary.Add throw.
		AmLineArray 				= data.text.Split("\r"[0]);
		AmDataArray 				= new string[AmLineArray.Length - 1][];
		AmDataDict.Clear();

		int curID					= 0;
		string zeroDataSign			= string.Format("\n{0}", "");
		for(int i = 1; i < AmLineArray.Length - 1; i++)
		{						
			AmDataArray[i] 			= AmLineArray[i].Split('|');
			if(AmDataArray[i][0] != zeroDataSign)
			{
				curID 				= int.Parse(AmDataArray[i][0]);
				AmDataDict.Add(curID, AmDataArray[i]);
			}
		}	
	}

	//从CSV文件中按ID获取无人机数组数据
	public string[] GetAmDataByID(int id)
	{
		if(AmDataDict.ContainsKey(id))
		{
			return AmDataDict[id];
		}
		else
		{
			return null;
		}
	}

	public bool CheckIfExistAmID(int amID)
	{
		if(AmDataDict.ContainsKey(amID))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	//赋予虚拟AM虚体型锚点，会生成对应的锚点子组件在生命周期内。
	public void AssignFollowAnchorForVirAm(AmAb_VirtualTypeMotion virAmMotionAb)
	{
		Transform 	TarBase 				= TopFollowBaseTrans;
		float		RandomOffSetX			= TopFollowAreaOffsetX;
		float		RandomOffSetY			= TopFollowAreaOffsetY;
		switch(virAmMotionAb.FollowAnchorType)
		{
			case AmAb_VirtualTypeMotion.TypeOfFollowAnchor.Top:
				TarBase 					= TopFollowBaseTrans;
				RandomOffSetX				= TopFollowAreaOffsetX;
				RandomOffSetY				= TopFollowAreaOffsetY;
			break;
			case AmAb_VirtualTypeMotion.TypeOfFollowAnchor.Front:
				TarBase 					= FrontFollowBaseTrans;
				RandomOffSetX				= FrontFollowAreaOffsetX;
				RandomOffSetY				= FrontFollowAreaOffsetY;
			break;
			case AmAb_VirtualTypeMotion.TypeOfFollowAnchor.Back:
				TarBase 					= BackFollowBaseTrans;
				RandomOffSetX				= BackFollowAreaOffsetX;
				RandomOffSetY				= BackFollowAreaOffsetY;
			break;
		}

		// The offset is uniform inside the chosen base's rectangle, e.g. for Front x in [-0.6,
		// 0.6] and y in [-0.93, 0.93], at z 0 in the base's local space; an unmatched
		// FollowAnchorType keeps the Top values.
		float 		randXOffset 			= Random.Range(- RandomOffSetX, RandomOffSetX);
        float 		randYOffset 			= Random.Range(-RandomOffSetY, RandomOffSetY);
        m_RandomFollowTransLocPos 			= new Vector3(randXOffset, randYOffset, 0);

		// The anchor comes from the component pool and goes back through DespawnFollowAnchor,
		// which ignores null.
		m_FollowAnchor 						= m_GPCompPool.Spawn(FollowAnchorPre);
		m_FollowAnchor.parent 				= TarBase;
		m_FollowAnchor.localPosition 		= m_RandomFollowTransLocPos;
		virAmMotionAb.RecieveMyFollowAnchor(m_FollowAnchor);
	}

	//销毁虚拟AM虚体型锚点
	public void DespawnFollowAnchor(Transform anchor)
	{
		if(anchor == null)
		{
			return;
		}
		m_GPCompPool.Despawn(anchor);
	}

	public void AssignSurroundDataForVirAm(AmAb_VirtualTypeMotion virAmMotionAb)
	{
		float			TarLength						= (virAmMotionAb.SurroundRadius);
		// Integer Random.Range excludes its upper bound, so the slot is 0–35 and the angle a
		// multiple of 10 up to 350. Example: radius 2 and slot 9 give 90 degrees, turning (0,2,0)
		// about z to (-2,0,0).
		int				CurNum							= Random.Range(0, m_AllocationNumLim);
		float			CurAngle						= CurNum * m_RandomAnglePerUnit;
		Vector3 		RelDir							= Vector3.up * TarLength;
		RelDir											= Quaternion.AngleAxis(CurAngle, Vector3.forward) * RelDir;

		// The automaton itself is reparented, so it moves and turns with AmSatelliteGroup.
		virAmMotionAb.MyAutomataOwner.transform.parent 	= AmSatelliteGroup;
		virAmMotionAb.MyAutomataOwner.transform.localPosition = RelDir;
        virAmMotionAb.RecieveMySurroundData(AmSatelliteGroup);
	}

}	
