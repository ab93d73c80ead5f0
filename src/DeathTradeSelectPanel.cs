/*
 * Lets the player pick up to a given number of installed random PAbs to carry over, each pick
 * costing HammondEmblem currency. OpenPanel returns old buttons to the UI pool, spawns up to four
 * buttons in a center group and the rest in a side group, and wires explicit gamepad navigation
 * between them. Buttons report back through the static Instance: SelectPAb charges and records an
 * ID, and DeselectPAb refunds and removes it. An InputCheck coroutine polls the close and detail
 * keys. ClosePanel hands the chosen IDs to the caller's callback and returns the panel to the
 * pool.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

public class DeathTradeSelectPanel : MonoBehaviour, IUIModuleSwitcher

{
      
      /// <summary>
      /// Hint objects for gamepad and for keyboard/mouse; the two mode-switch methods show one
      /// group and hide the other.
      /// </summary>
      [SerializeField] protected GameObject[] m_JSTipsGroup;
      [SerializeField] protected GameObject[] m_KnMTipsGroup;
      /// <summary>
      /// Invoked once in ClosePanel with the selected IDs and then set to null; OpenPanel adds to
      /// it with +=, not =.
      /// </summary>
      protected System.Action<List<int>> m_AfterClose;
      /// <summary>
      /// Set in OnSpawned and nulled in OnDespawned; the static button callbacks dereference it
      /// without a check, so they need a spawned panel.
      /// </summary>
      public static DeathTradeSelectPanel Instance = null;
      /// <summary>
      /// Holds no duplicates, because SelectPAb rejects an ID that is already in the list; its
      /// length always matches m_CurSelectedNum.
      /// </summary>
      protected List<int> m_SelectedRandomPAbID = new List<int>();
      protected List<DeathTradeSelectBtn> m_SpawnedPAbBtnList = new List<DeathTradeSelectBtn>();
      protected int m_MaxTradeNum;
      protected int m_CurSelectedNum;

      [SerializeField,Tooltip("תżܽṹ")] protected Transform
            m_SpawnRootGroup_Center;

      [SerializeField,Tooltip("")] protected Transform
            m_SpawnRootGroup_Side;
      
      [Header(""),SerializeField, Tooltip("继承数量统计")]   protected TMP_Text
            m_Lab_Title;

      [SerializeField, Tooltip( "继承开销")] protected TMP_Text
            m_Lab_Cost;
      [SerializeField, Tooltip( "退出提示")] protected TMP_Text
            m_Lab_Exit;
      [SerializeField, Tooltip("安装提示")]  protected TMP_Text
            m_Lab_StoreTip;
      [SerializeField, Tooltip("移除提示")]  protected TMP_Text
            m_Lab_Remove;
      [SerializeField, Tooltip("信息面板开关提示")]  protected TMP_Text
            m_Lab_ToggleInforPanel;
      [SerializeField,Tooltip("")] protected TMP_Text
            m_Lab_CurHENum;
      [SerializeField, Tooltip("")]   protected TMP_Text
            m_Lab_CashTip;
      [SerializeField, Tooltip("")]   protected GameObject
            m_CashTip;
      [SerializeField,Tooltip("")] protected Button m_CashTipCloseBtn;
      [Header("Ϣ"),SerializeField,Tooltip("改造信息面板")]protected DeathTradePAbInforPanel m_PAbInforPanel;
      

      /// <summary>
      /// Emblem price of one pick, read in OpenPanel; the float is truncated by the int cast, so a
      /// node value of 2.7 gives a cost of 2.
      /// </summary>
      protected int m_SelectCost = 0;

      public GameObject PAbBtnPre;

      /// <summary>
      /// Always the first spawned button; it gets focus whenever the panel switches to controller
      /// input.
      /// </summary>
      protected DeathTradeSelectBtn m_DefSelectBtn;
      /// <summary>
      /// Handle of the running InputCheck. It is null after leaving the module and during the short
      /// delay after a failed pick. SelectPAb shows the warning tip only while this is non-null.
      /// </summary>
      protected Coroutine m_CoroCheckInput = null;
      protected DeathTradeSelectBtn m_LastEnterBtn;
      /// <summary>
      /// Decides whether hovering a button shows the info panel under controller input; the
      /// DetailPanel button flips it. Keyboard/mouse always shows it.
      /// </summary>
      protected bool m_OpenInforPanel = true;
      
      

      /// <summary>
      /// Removing every listener in OnDespawned keeps repeated spawns from stacking CloseCashTip
      /// handlers on the button.
      /// </summary>
      protected void OnSpawned()
      {
            Instance    = this;
            m_CashTipCloseBtn.onClick.AddListener(CloseCashTip);
            CloseCashTip();
            m_PAbInforPanel.gameObject.SetActive(false);
      }

      protected void OnDespawned()
      {
            m_CashTipCloseBtn.onClick.RemoveAllListeners();
            Instance    = null;
      }

      private void CloseCashTip() { m_CashTip.SetActive(false); }

      /// <summary>
      /// _maxTradeNum caps how many PAbs may be picked; _afterClose receives the chosen IDs when
      /// the panel closes.
      /// </summary>
      public void OpenPanel(int _maxTradeNum, System.Action<List<int>> _afterClose)
      {
            m_Lab_Exit.text        = UITextManager.ConfirmAndClose;
            m_Lab_StoreTip.text    = UITextManager.Store;
            m_Lab_Remove.text      = UITextManager.Remove;
            m_SelectCost           = (int) PlayerExtraData.GetValueNode<float>("DeathLoop_TradeCost").NodeValue;
            m_Lab_Cost.text        = UITextManager.StoreCost + m_SelectCost.ToString();
            m_Lab_ToggleInforPanel.text = UITextManager.DetailInfor;
            m_Lab_CurHENum.text         = CurrencyMng.CurrencyMngIns.HammondEmblemNum.ToString();
            m_Lab_CashTip.text          = UITextManager.NoEnoughCash;
            m_MaxTradeNum          = _maxTradeNum;
            m_CurSelectedNum       = 0;

            // Buttons left from an earlier open go back to the pool. The IsSpawned check skips any
            // already returned, and the reparent moves them out of this panel's groups.
            foreach (DeathTradeSelectBtn t in m_SpawnedPAbBtnList)
            {
                  if (MainLevelScene.Instance.UIPool.IsSpawned(t.transform))
                  {
                        t.ClearAllEvent();
                        MainLevelScene.Instance.UIPool.Despawn(t.transform);
                        t.transform.SetParent(MainLevelScene.Instance.UIPool
                           .transform);
                  }
            }

            m_SpawnedPAbBtnList.Clear();
            m_SelectedRandomPAbID.Clear();

            DeathTradeSelectBtn _btn;
            // The center group takes at most four buttons: with 6 installed PAbs, 4 go here and
            // entries 4 and 5 go to the side group below.
            int _spawnNum = MachineLabUI.Instance.TalentPoolManager.InstalledRandomPAbList.Count;
            _spawnNum     = _spawnNum < 4 ? _spawnNum : 4;

            for (int i = 0; i < _spawnNum; ++i)
            {
                  _btn = MainLevelScene.Instance.UIPool.Spawn(PAbBtnPre)
                     .GetComponent<DeathTradeSelectBtn>();
                  _btn.transform.SetParent(m_SpawnRootGroup_Center);
                  _btn.transform.localPosition = Vector3.zero;
                  _btn.transform.localScale    = Vector3.one;
                  _btn.InitBtn((MachineLabUI.Instance.TalentPoolManager
                     .InstalledRandomPAbList[i].RelativePAbID));
                  m_SpawnedPAbBtnList.Add(_btn);
            }

            // With no installed PAbs the list is empty and this index throws, so opening needs at
            // least one installed PAb.
            m_DefSelectBtn = m_SpawnedPAbBtnList[0];

            // Full count again; the side loop starts at index 4, so it adds nothing when four or
            // fewer PAbs are installed.
            _spawnNum = MachineLabUI.Instance.TalentPoolManager
                  .InstalledRandomPAbList.Count;

            for (int i = 4; i < _spawnNum; ++i)
            {
                  _btn = MainLevelScene.Instance.UIPool.Spawn(PAbBtnPre)
                     .GetComponent<DeathTradeSelectBtn>();
                  _btn.transform.SetParent(m_SpawnRootGroup_Side);
                  _btn.transform.localPosition = Vector3.zero;
                  _btn.transform.localScale    = Vector3.one;
                  _btn.InitBtn((MachineLabUI.Instance.TalentPoolManager
                     .InstalledRandomPAbList[i].RelativePAbID));
                  m_SpawnedPAbBtnList.Add(_btn);
            }

            _spawnNum = m_SpawnedPAbBtnList.Count;

            Navigation _nav;

            // Layout: 0–3 form a left-to-right row, 4 and 5 sit above 1 and 2, and 6 and 7 sit
            // below them. Links are set only when the target exists. With 6 buttons, button 1 goes
            // up to 4, but down stays null because 6 > 6 is false. Index 8 and later match no case
            // and keep the links their navigation already held.
            for (int i = 0; i < _spawnNum; ++i)
            {
                  _nav      = m_SpawnedPAbBtnList[i].navigation;
                  _nav.mode = Navigation.Mode.Explicit;

                  switch (i)
                  {
                        case 0:
                              _nav.selectOnLeft  = null;
                              _nav.selectOnRight = _spawnNum > 1 ? m_SpawnedPAbBtnList[1] : null;
                              _nav.selectOnUp    = null;
                              _nav.selectOnDown  = null;
                              break;
                        case 1:
                              _nav.selectOnLeft  = m_SpawnedPAbBtnList[0];
                              _nav.selectOnRight = _spawnNum > 2 ? m_SpawnedPAbBtnList[2] : null;
                              _nav.selectOnUp    = _spawnNum > 4 ? m_SpawnedPAbBtnList[4] : null;
                              _nav.selectOnDown  = _spawnNum > 6 ? m_SpawnedPAbBtnList[6] : null;
                              break;
                        case 2:
                              _nav.selectOnLeft  = m_SpawnedPAbBtnList[1];
                              _nav.selectOnRight = _spawnNum > 3 ? m_SpawnedPAbBtnList[3] : null;
                              _nav.selectOnUp    = _spawnNum > 5 ? m_SpawnedPAbBtnList[5] : null;
                              _nav.selectOnDown  = _spawnNum > 7 ? m_SpawnedPAbBtnList[7] : null;
                              break;
                        case 3:
                              _nav.selectOnLeft  = m_SpawnedPAbBtnList[2];
                              _nav.selectOnRight = null;
                              _nav.selectOnUp    = null;
                              _nav.selectOnDown  = null;
                              break;
                        case 4:
                              _nav.selectOnLeft  = null;
                              _nav.selectOnRight = _spawnNum > 5 ? m_SpawnedPAbBtnList[5] : null;
                              _nav.selectOnUp    = null;
                              _nav.selectOnDown  = m_SpawnedPAbBtnList[1];
                              break;
                        case 5:
                              _nav.selectOnLeft  = m_SpawnedPAbBtnList[4];
                              _nav.selectOnRight = null;
                              _nav.selectOnUp    = null;
                              _nav.selectOnDown  = m_SpawnedPAbBtnList[2];
                              break;
                        case 6:
                              _nav.selectOnLeft  = null;
                              _nav.selectOnRight = _spawnNum > 7 ? m_SpawnedPAbBtnList[7] : null;
                              _nav.selectOnUp    = m_SpawnedPAbBtnList[1];
                              _nav.selectOnDown  = null;
                              break;
                        case 7:
                              _nav.selectOnLeft  = m_SpawnedPAbBtnList[6];
                              _nav.selectOnRight = null;
                              _nav.selectOnUp    = m_SpawnedPAbBtnList[2];
                              _nav.selectOnDown  = null;
                              break;
                  }

                  // Navigation is a struct, so the edited copy must be written back or the changes
                  // are lost.
                  m_SpawnedPAbBtnList[i].navigation = _nav;
            }

            m_AfterClose += _afterClose;
            UIManager.UIMInstance.EnterNewModule(this);
            // Nothing is picked yet, so this shows the full cap as the remaining count.
            m_Lab_Title.text = UITextManager.RemainSelectableNum + m_MaxTradeNum.ToString();



            

      }

      /// <summary>
      /// The callback gets the live selection list. OpenPanel clears that same list on the next
      /// open, so a receiver that keeps the reference sees it emptied.
      /// </summary>
      protected void ClosePanel()
      {
            m_AfterClose?.Invoke(m_SelectedRandomPAbID);
            m_AfterClose = null;
            UIManager.UIMInstance.LeaveCurModule();
            MainLevelScene.Instance.UIPool.Despawn(this.transform);
      }

      /// <summary>
      /// Runs once per frame with two branches. While the warning tip is up, Start, Select, Escape
      /// or Submit dismisses it, hides the info panel and, on a gamepad, refocuses the default
      /// button. Otherwise Start, Select or Escape closes the panel, and DetailPanel toggles the
      /// info panel.
      /// </summary>
      protected IEnumerator InputCheck()
      {
            while (true)
            {
                  if (m_CashTip.activeInHierarchy)
                  {
                        if (InputManager.GetButtonDown("Start") ||
                            InputManager.GetButtonDown("Select")||
                            Input.GetKeyDown(KeyCode.Escape)
                            || InputManager.GetButtonDown("Submit"))
                        {
                              CloseCashTip();
                              m_PAbInforPanel.gameObject.SetActive(false);
                              if (InputManager.Ins.InputEquipmentType ==
                                  InputManager.TypeOfInputEquipment.Controller)
                              {
                                    FunctionChangeToController();
                              }
                        }
                  }
                  else
                  {
                        if (InputManager.GetButtonDown("Start") ||
                            InputManager.GetButtonDown("Select") ||
                                Input.GetKeyDown(KeyCode.Escape))
                        {
                              ClosePanel();
                        }

                        if (InputManager.GetButtonDown("DetailPanel"))
                        {
                              m_OpenInforPanel = !m_OpenInforPanel;
                              m_PAbInforPanel.gameObject.SetActive(m_OpenInforPanel);
                        }
                  }

                  yield return null;
            }
      }
      /// <summary>
      /// Adds the fixed unscaled step once per rendered frame, so the wait is a frame count, not
      /// real time. With a 0.02 step it restarts InputCheck after 5 frames.
      /// </summary>
      private IEnumerator DelyReactiveInputCheck()
      {
            float _passedTime = 0f;
            while (_passedTime <0.1f)
            {
                  _passedTime += Time.fixedUnscaledDeltaTime;
                  yield return null;
            }

            m_CoroCheckInput = this.StartCoroutine(InputCheck());
      }

      /// <summary>
      /// Fills the info panel for the hovered or focused button. The panel is shown under
      /// keyboard/mouse, or under a gamepad when m_OpenInforPanel is set.
      /// </summary>
      public static void OnEnterPAbBtn(int _id, List<string> _description, Sprite _icon, DeathTradeSelectBtn _enterBtn)
      {
            Instance.m_PAbInforPanel.ShowPAbIcon(_icon);
            Instance.m_PAbInforPanel.AssignTextBoxValue(_description);
            Instance.m_LastEnterBtn = _enterBtn;
            Instance.m_PAbInforPanel.gameObject.SetActive(InputManager.Ins.InputEquipmentType==InputManager.TypeOfInputEquipment.KeyboardAndMouse||Instance.m_OpenInforPanel);
      }

      /// <summary>
      /// Hides the info panel whatever m_OpenInforPanel says; the next enter decides whether it
      /// shows again.
      /// </summary>
      public static void OnExitPAbBtn(DeathTradeSelectBtn _enterBtn)
      {
            Instance.m_PAbInforPanel.gameObject.SetActive(false);
            Instance.m_LastEnterBtn        = _enterBtn;
      }

      /// <summary>
      /// Returns false for an ID already picked, a full cap or too few emblems; otherwise it
      /// charges, records and refreshes both labels. With cap 2, cost 3 and 7 emblems, the first
      /// pick leaves 4 emblems and 1 remaining, and the second leaves 1 and 0. A third fails on the
      /// cap.
      /// </summary>
      public static bool SelectPAb(int _id)
      {
            if (Instance.m_SelectedRandomPAbID.Contains(_id))
            {
                  return false;
            }

            bool _canSelectThisPAb = Instance.m_CurSelectedNum < Instance.m_MaxTradeNum;
            bool _hasEnoughCost = CurrencyMng.CurrencyMngIns
               .CheckHasEnoughCurreny(CurrencyMng.TypeOfCurrency.HammondEmblem, Instance.m_SelectCost);

            if (!_canSelectThisPAb || !_hasEnoughCost)
            {
                  // The warning appears only while input polling runs. When the delay coroutine is
                  // pending, a failed pick returns false with no tip. Polling is paused and
                  // restarted after the short delay, and focus moves to the tip.
                  if(Instance.m_CoroCheckInput!=null)
                  {
                        // When both checks fail, the cap message wins, because the cost message is
                        // chosen only when the cap still allows a pick.
                        Instance.m_Lab_CashTip.text = _canSelectThisPAb
                                                            ? UITextManager.NoEnoughCash
                                                            : UITextManager.RemainSelectableNotEnough;
                        Instance.m_CashTip.SetActive(true);
                        Instance.StopCoroutine(Instance.m_CoroCheckInput);
                        Instance.m_CoroCheckInput = null;
                        Instance.StartCoroutine(Instance.DelyReactiveInputCheck());
                        
                 StandardInputModule.ClearCurPEnterObj();
                 StandardInputModule.ClearCurSelectObj();
                 TotalMMManager.WorkingEventSystem.SetSelectedGameObject(Instance.m_CashTip);
                  }
                  
                  return false;
            }

            // The charge comes before the ID is recorded; the earlier cost check is what keeps
            // this from overdrawing.
            CurrencyMng.CurrencyMngIns
                  .CostCurrency(CurrencyMng.TypeOfCurrency.HammondEmblem, Instance.m_SelectCost);


            Instance.m_SelectedRandomPAbID.Add(_id);
            Instance.m_CurSelectedNum++;
            Instance.m_Lab_Title.text = UITextManager.RemainSelectableNum +
                                        (Instance.m_MaxTradeNum - Instance.m_CurSelectedNum).ToString();
            Instance.m_Lab_CurHENum.text = CurrencyMng.CurrencyMngIns.HammondEmblemNum.ToString();
            return true;
      }

      /// <summary>
      /// Refunds the same m_SelectCost that SelectPAb charged during this opening, so picking and
      /// dropping an ID leaves the emblem count unchanged.
      /// </summary>
      public static bool DeselectPAb(int _id)
      {
            bool _isSelected = Instance.m_SelectedRandomPAbID.Contains(_id);
            if (!_isSelected)
            {
                  Debug.Log("return");
                  return false;
            }

            CurrencyMng.CurrencyMngIns
                  .GetCurrency(CurrencyMng.TypeOfCurrency.HammondEmblem, Instance.m_SelectCost);

            Instance.m_CurSelectedNum--;
            Instance.m_SelectedRandomPAbID.Remove(_id);
            Instance.m_Lab_Title.text = UITextManager.RemainSelectableNum +
                                        (Instance.m_MaxTradeNum - Instance.m_CurSelectedNum).ToString();

            Instance.m_Lab_CurHENum.text = CurrencyMng.CurrencyMngIns.HammondEmblemNum.ToString();
            return true;
      }
      
      /// <summary>
      /// Stopping any earlier InputCheck first keeps a single poller running; the branch then sets
      /// hints, cursor and focus for the current device.
      /// </summary>
      public void OnEnterThisModule()
      {
            
            if (m_CoroCheckInput != null)
            {
                  this.StopCoroutine(m_CoroCheckInput);
            }
            m_CoroCheckInput = this.StartCoroutine(InputCheck());
            switch (InputManager.Ins.InputEquipmentType)
            {
                  case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                        ChangeToKeyboradNMouseMode(false);
                        break;
                  case InputManager.TypeOfInputEquipment.Controller:
                        FunctionChangeToController();
                        break;
            }
      }

      public void OnLeaveThisModule()
      {
            this.StopCoroutine(m_CoroCheckInput);
            m_CoroCheckInput = null;
      }

      public void ChangeToControllerMode(bool activeModule) { FunctionChangeToController(); }

      /// <summary>
      /// Shows the gamepad hints, hides the virtual cursor and clears the stale pointer and
      /// selection. It then focuses the default button and calls its OnSelect directly so its
      /// select handling runs at once.
      /// </summary>
      protected void FunctionChangeToController()
      {
            ToggleGroup(m_JSTipsGroup,        true);
            ToggleGroup(m_KnMTipsGroup, false);
            VirtualCursorManager.ToggleCursorVisible(false);
            StandardInputModule.ClearCurPEnterObj();
            StandardInputModule.ClearCurSelectObj();
            TotalMMManager.WorkingEventSystem.SetSelectedGameObject(m_DefSelectBtn.gameObject);
            m_DefSelectBtn.OnSelect(StandardInputModule.GetPointerEventData(-1));
      }

      /// <summary>
      /// Unlike the controller path, no button is focused here; selection comes from the pointer.
      /// </summary>
      public void ChangeToKeyboradNMouseMode(bool activeModule)
      {
            StandardInputModule.ClearCurPEnterObj();
            StandardInputModule.ClearCurSelectObj();
            ToggleGroup(m_JSTipsGroup,        false);
            ToggleGroup(m_KnMTipsGroup, true);
            VirtualCursorManager.ToggleCursorVisible(true);
      }

      /// <summary>
      /// Returns the GameObject's name as this module's name.
      /// </summary>
      public string GetName()
      {
            return gameObject.name;
      }

      /// <summary>
      /// Sets every object in the group active or inactive; a null entry would throw.
      /// </summary>
      protected void ToggleGroup(GameObject[] _group, bool _toggle)
      {
            foreach (var VARIABLE in _group)
            {
                  VARIABLE.SetActive(_toggle);
            }
      }
}
