/*
 * Pressing F sets MyRigi's velocity to 30 units per second along world x. Every frame logs the
 * rigidbody's x and y position and deltaTime, so the movement can be followed frame by frame.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using PathologicalGames;

public class Test02 : MonoBehaviour
{
    public GameObject testObj01;
    public Transform trans;
    public BehaviorTree MyBt;
    public Rigidbody MyRigi;

    protected void OnSpawned()
    {
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F))
        {
            MyRigi.velocity = Vector3.right * 30f;
        }
        Debug.Log("RigiP: " + MyRigi.position.x + " | " + MyRigi.position.y + "  T: " + Time.deltaTime);
    }
}
