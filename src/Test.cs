/*
 * On Start, builds a layer mask and synchronously reads four pipe-separated text resources into
 * jagged arrays. In Update, T spawns from a PathologicalGames pool, F plays a DOTween punch on
 * TestGo, and G appends to GoList01. When the GameObject is named RadarOwner, MyRigid is also
 * driven from the movement axes. The coroutines each exercise one timing or physics behaviour when
 * started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using BehaviorDesigner.Runtime;
using DG.Tweening;
using AnotherUnitySerializer = Newtonsoft.Json.JsonConvert;

public class Test : MonoBehaviour
{
    protected int CurFrameCount;
    protected float h, v;
    public GameObject pre01, pre02;
    public RadarDetecter Radar;
    public Rigidbody MyRigid;
    public List<GameObject> MyTargetList;
    public LayerMask LM;
    public GameObject ObjPre;
    public SpawnPool MyPool;
    public GameObject TargetObj;
    public Dictionary<string, GameObject> Dict = new Dictionary<string, GameObject>();
    public enum TestEnum { State01, State02, State03, State04}
    public List<RActSpawnLoot.LootCurrencyInfo> LootCurrencyList = new List<RActSpawnLoot.LootCurrencyInfo>();
    public BehaviorTree MyBT;
    public List<GameObject> GoList;
    public string targetKey;
    public TestEnum TE;
    public List<GameObject> GoList01;
    public GameObject TestGo, TestGo02;
    protected Transform spawnedGo;
    public List<TStruct> TsList;
    public List<int> IntList, IntList02;
    public RActSpawnLoot.LootCurrencyInfo tempSt;

    private string[][] EDataArray;
    private string[][] EDesArray;
    private string[] ELineDesArray;
    private string[] ELineArray;
    private string[] CurrentEDataArray;
    private string[][] EnermyDataArray;
    private string[] EnermyLineArray;
    private string[] CurrentEnermyDataArray;
    private string[][] PAbInfoArray;
    private string[] InfoLineArray;
    private string[] AssignInfoArray;


    [System.Serializable]
    public struct TStruct
    {
        public GameObject Go;
        public int Index;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Sets bits 8 and 9, meaning layers 8 and 9 and a mask value of 768; this replaces
        // whatever LM held from the Inspector.
        LM = 1 << 8 | 1 << 9;



        // Resources.Load paths are relative to a Resources folder and have no extension; a missing
        // asset leaves reader null, and the Split call then throws.
        ReadEquipmentCSV("CSV/BaseData/Equipment");
        ReadEquipmentDesCSV("CSV/TextData/CN/EquipmentDescInfo_CN");
        ReadEnermyCSV("CSV/BaseData/Enemy");
        ReadTalentPAbCSV("CSV/TextData/CN/TalentPoolPAbInfo_CN");
    }

    /// <summary>
    /// EInfo为主 EDesInfo为辅
    /// </summary>

    void ReadEquipmentCSV(string path)
    {

        TextAsset reader = Resources.Load(path, typeof(TextAsset)) as TextAsset;

        ELineArray = reader.text.Split('\r');
        // The array has one slot fewer than the split pieces, and the loop fills slots 1 to
        // Length-2, so slot 0 (the header) stays null and the last piece is dropped. For
        // "H\rA\rB\r", the pieces are H, A, B and an empty string; the array has 3 slots, and
        // slots 1 and 2 hold A and B split on '|'. With CRLF files, each line after the first
        // keeps a leading '\n'.
        this.EDataArray = new string[ELineArray.Length - 1][];


        for (int i = 1; i < ELineArray.Length - 1; i++)
        {
            //注意 UnityEngine.TextAsset类没有split方法，但是reader.text是个字符串，所以可用。
            EDataArray[i] = ELineArray[i].Split('|');
        }

    }

    /// <summary>
    /// Same header skipping and '\r'/'|' splitting as ReadEquipmentCSV, stored in EDesArray.
    /// </summary>
    void ReadEquipmentDesCSV(string path)
    {

        TextAsset reader = Resources.Load(path, typeof(TextAsset)) as TextAsset;

        ELineDesArray = reader.text.Split('\r');
        this.EDesArray = new string[ELineDesArray.Length - 1][];


        for (int i = 1; i < ELineDesArray.Length - 1; i++)
        {
            EDesArray[i] = ELineDesArray[i].Split('|');
        }

    }

    void ReadEnermyCSV(string path)
    {

        TextAsset reader = Resources.Load(path, typeof(TextAsset)) as TextAsset;

        EnermyLineArray = reader.text.Split('\r');
        this.EnermyDataArray = new string[EnermyLineArray.Length - 1][];

        for (int i = 1; i < EnermyLineArray.Length - 1; i++)
        {
            EnermyDataArray[i] = EnermyLineArray[i].Split('|');
        }

    }

    /// <summary>
    /// Public, so other components can call it with another path; parsing matches ReadEquipmentCSV.
    /// </summary>
    public void ReadTalentPAbCSV(string path)
    {
        TextAsset reader = Resources.Load(path, typeof(TextAsset)) as TextAsset;

        InfoLineArray = reader.text.Split('\r');
        this.PAbInfoArray = new string[InfoLineArray.Length - 1][];

        for (int i = 1; i < InfoLineArray.Length - 1; i++)
        {
            PAbInfoArray[i] = InfoLineArray[i].Split('|');
        }

    }

    /// <summary>
    /// After each 1 s wait, entry i is overwritten with tempSt carrying SecrectData and an amount
    /// of i*10, so entry 3 gets 30 at about 4 s. Count is re-read on every pass, so entries added
    /// meanwhile are reached too.
    /// </summary>
    IEnumerator TestStructAssign()
    {
        for (int i = 0; i < LootCurrencyList.Count; i++)
        {
            yield return new WaitForSeconds(1f);
            tempSt.CurrencyType = CurrencyMng.TypeOfCurrency.SecrectData;
            tempSt.CurrencyNum = i * 10;
            LootCurrencyList[i] = tempSt;
        }

    }

    // Update is called once per frame
    void Update()
    {
        CurFrameCount++;
        if (Input.GetKeyDown(KeyCode.T))
        {
            // Spawns an instance of TestGo on each press; the log shows whether the pool reports
            // the returned Transform as spawned.
            spawnedGo = MyPool.Spawn(TestGo);

            if (MyPool.IsSpawned(spawnedGo))
                Debug.Log("1111");
            else
                Debug.Log("2222");
        }   

        // Axis values in [-1, 1] become the x and y velocity directly, replacing any
        // physics-driven velocity every frame.
        if (this.name == "RadarOwner")
        {
            h = Input.GetAxis("Horizontal");
            v = Input.GetAxis("Vertical");
            MyRigid.velocity = new Vector3(h, v, 0);
        }

        if (Input.GetKeyDown(KeyCode.F))
        {
            PunchShakeTest();
        }
        if (Input.GetKeyDown(KeyCode.G))
        {
            GoList01.Add(TestGo02);
        }
    }

    void LateUpdate()
    {

    }

    private Tweener punchTw;
    protected void PunchShakeTest()
    {
        if (punchTw != null)
        {
            // Kill does not restore the position, so a punch cut short leaves an offset that the
            // next punch starts from; killing first keeps two punches from stacking.
            punchTw.Kill();
            punchTw = null;
        }
        // Punches 0.5 units along x for 0.3 s with vibrato 10.
        punchTw = TestGo.transform.DOPunchPosition(new Vector3(0.5f, 0f, 0f), 0.3f, 10);
    }

    void WhenGetTarget(List<GameObject> targetList,List<float> disList)
    {
        // Stores the caller's list object, not a copy, and ignores the distances.
        MyTargetList = targetList;
    }

    IEnumerator RefreshRigi()
    {
        Debug.Log("刷新kinematic");
        // Non-kinematic for exactly one frame, because yield return null resumes on the next
        // frame.
        MyRigid.isKinematic = false;
        yield return null;
        MyRigid.isKinematic = true;


    }
    IEnumerator TestAddforce(float v)
    {
        // Applies an upward force of 200 in the default Force mode, then after 1 s zeroes all
        // velocity, including any sideways motion.
        this.MyRigid.AddForce(new Vector3(0f, 1f, 0f) * 200);
        yield return new WaitForSeconds(1f);
        this.MyRigid.velocity = Vector3.zero;

    }

    IEnumerator TestIEnum()
    {
        // Logs a: 1, a: 2, a: 3 one second apart; run together with TestIEnumB, the two sets of
        // logs interleave.
        int a = 0;

        for (int i = 0; i < 3; i++)
        {
            a++;
            Debug.Log("a: " + a);
            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator TestIEnumB()
    {
        int a = 0;

        for (int i = 0; i < 3; i++)
        {
            a++;
            Debug.Log("b: " + a);
            yield return new WaitForSeconds(1f);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Unity only sends this when one of the two colliders is a trigger and at least one object
        // has a Rigidbody.
        Debug.Log("Enter: " + other.gameObject.name);
    }

    private void OnTriggerExit(Collider other)
    {
        Debug.Log("Exit: " + other.gameObject.name);

    }

}
