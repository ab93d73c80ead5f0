using UnityEngine;

public delegate void OnRecycle();
