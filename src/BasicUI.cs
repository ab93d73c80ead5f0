/*
 * Base for pooled UI elements built on Selectable. OnSpawned stores the pool the element came from
 * so it can despawn itself later, and UIType tags what kind of element it is.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BasicUI : Selectable
{
    public enum TypeOfUI {Null ,ComplexBox, Texts, SingleButton};
    public TypeOfUI UIType;

    [HideInInspector] public PathologicalGames.SpawnPool UIPool;


    public virtual void OnSpawned(PathologicalGames.SpawnPool pool)
    {
        UIPool = pool;
    }
    public virtual void OnDespawned()
    {

    }

    protected List<Text> TotalPropertyList = new List<Text>();
}
