using UnityEngine;

/// <summary>
/// One piece of a road, exposing AnchorPos as its anchor transform.
/// </summary>
public class RoadUnit : MonoBehaviour
{
    public Transform AnchorPos;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetAnchorPos() {

    }
}
