using UnityEngine;

public class TPMachineAnimEvent : MonoBehaviour
{
    [HideInInspector] public TransportMachine MyTPM;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// MyTPM is hidden in the inspector and must be set from code before these events fire.
    /// </summary>
    public void EnterIdleState()
    {
        MyTPM.EnterIdleState();
    }

    public void EnterArrivedState()
    {
        MyTPM.EnterArrivedState();
    }
}
