/*
 * Provides a base-point Transform and takes an integer sort order to apply.
 */
using UnityEngine;

public interface ISortObj
{
    Transform GetBasePoint();

    void UpdateSort(int sortOrder);
}
