/*
 * Holds text lists for current and preview values. In Awake it subscribes its four Compare methods
 * to UIManager's static engine, armor and two weapon check events, so raising one of those events
 * runs the matching method.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMainProperty : BasicUI
{
    public List<UnityEngine.UI.Text> CurrentValueList;
    public List<UnityEngine.UI.Text> PreviewValueList;
    

    protected override void Awake()
    {
        base.Awake();

        UIManager.CheckEngineEvent += CompareEngineProperty;
        UIManager.CheckArmorEvent += CompareArmorProperty;
        UIManager.CheckWeapon01Event += CompareWeapon01Property;
        UIManager.CheckWeapon02Event += CompareWeapon02Property;
    }
    protected override void Start()
    {
    }

    // Update is called once per frame
    protected void Update()
    {
        
    }

    public void CompareEngineProperty()
    {
    }
    public void CompareArmorProperty()
    {

    }
    public void CompareWeapon01Property()
    {

    }
    public void CompareWeapon02Property()
    {

    }
}
