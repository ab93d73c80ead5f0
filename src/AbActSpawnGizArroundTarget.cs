using UnityEngine;
using Projectile;

/// <summary>
/// Start and Update have empty bodies, so this component adds no behaviour.
/// </summary>
public class AbActSpawnGizArroundTarget : MonoBehaviour
{
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
