using UnityEngine;
using PathologicalGames;

public class TestPool : MonoBehaviour
{
    public SpawnPool Pool00;
    public GameObject TestGoPre;
    protected GameObject TestGo;
    // Start is called before the first frame update
    void Start()
    {
        // Spawn returns a Transform; its GameObject is kept.
        TestGo = Pool00.Spawn(TestGoPre).gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void TestFunc01(int a)
    {
        // a is passed by value; the caller sees no change.
        a++;
        Debug.Log("a: " + a);
    }
}
