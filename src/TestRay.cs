/*
 * Each frame casts a 2-unit 2D ray along the object's right direction against layer. On a hit, it
 * casts a second 2-unit ray from the hit point in the same direction and logs whatever that one
 * hits.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using PathologicalGames;


public class TestRay : MonoBehaviour
{
    public LayerMask layer;

    public List<GameObject> DetectedList;
    public Vector3 LastPos;

    // Start is called before the first frame update
    void Start()
    {

    }
    private void FixedUpdate()
    {

    }
    // Update is called once per frame
    void Update()
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.right, 2f, layer);
        // transform.right has length 1, so the drawn line covers only the first unit of the 2-unit
        // cast, and it shows only in the Scene view or with Gizmos on.
        Debug.DrawRay(transform.position, transform.right, Color.red);

        if (hit)
        {
            RaycastHit2D temp = Physics2D.Raycast(hit.point, transform.right, 2f, layer);
            Debug.DrawRay(hit.point, transform.right, Color.blue);
            if (temp)
            {
                Debug.Log(temp.transform.gameObject.name);
            }
        
        }
    }

}
