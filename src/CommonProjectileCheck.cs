/*
 * Decides whether terrain blocks a projectile spawn point; the static checks keep their box-cast
 * hit in a field of one shared instance.
 */
using UnityEngine;

public class CommonProjectileCheck
{
    static CommonProjectileCheck _commonUtil = null;

    RaycastHit _rayRes;

    /// <summary>
    /// The first instance built becomes the shared holder, and the static checks dereference it, so
    /// one must be built before any call.
    /// </summary>
    public CommonProjectileCheck()
    {
        if (_commonUtil==null)
            _commonUtil = this;
    }

    public static bool CheckProSpawnPosObs(Vector3 _proSpawnPos, Vector3 _checkBoxHalfSize,Vector3 _checkOri,Vector3 _checkBoxOri, int _layerMask)
    {
        // Turns Euler angles in degrees into a rotation and passes it to the quaternion overload.
        return CheckProSpawnPosObs(_proSpawnPos, _checkBoxHalfSize, _checkOri, Quaternion.Euler(_checkBoxOri), _layerMask);
    }

    public static bool CheckProSpawnPosObs(Vector3 proSpawnPos, Vector3 checkBoxHalfSize, Vector3 checkOri, Quaternion checkBoxOri, int layerMask)
    {

        bool _needOffset = Physics.CheckBox(proSpawnPos, checkBoxHalfSize, checkBoxOri, layerMask);

        if (_needOffset)
        {
            // An overlap alone is not enough: a box is cast from 10 units back on world z along
            // checkOri for up to 30 units, and the result is true only when its first hit is
            // tagged TerrainObs.
            if (Physics.BoxCast(proSpawnPos + new Vector3(0, 0, -10), checkBoxHalfSize, checkOri, out _commonUtil._rayRes, checkBoxOri, 30, layerMask))
            {
                if (_commonUtil._rayRes.collider.gameObject.CompareTag("TerrainObs"))
                {
                    _needOffset = true;
                }
                else
                {
                    _needOffset = false;
                }
            }
            else
            {
                _needOffset = false;
            }
        }

        return _needOffset;
    }
}
