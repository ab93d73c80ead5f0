/*
 * Declares a MonoBehaviour component that has no fields, methods or Unity callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElectricActionManager : MonoBehaviour
{

}
