/*
 * Holds a radar reference and an empty, overridable ExecuteExclude hook.
 */
using UnityEngine;

public class BasicRadarExcludeFunction : MonoBehaviour
{
    [Tooltip("")]
    public RadarDetecter RelRadar;

    public virtual void ExecuteExclude()
    {

    }
}
