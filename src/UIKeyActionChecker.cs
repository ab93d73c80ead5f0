using UnityEngine;

public class UIKeyActionChecker : MonoBehaviour
{
    /// <summary>
    /// Public fields are serialized by Unity, so Inspector values persist.
    /// </summary>
    public bool IsInUsing;
    public KeyCode RelativeKeyCode;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
