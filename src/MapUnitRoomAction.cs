/*
 * Takes pointer down, up, enter and exit events on a minimap room. Each handler only returns early
 * when the game is not Ongoing and otherwise does nothing. Start caches the object's
 * RectTransform.
 */
using UnityEngine;
using UnityEngine.EventSystems;

//---不要遗漏EvenSystem的存在---//
public class MapUnitRoomAction : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerEnterHandler,IPointerExitHandler
{
    protected RectTransform MyRect;
    void Start()
    {
        MyRect = gameObject.GetComponent<RectTransform>();
    }

    // Update is called once per frame

    void Update()
    {
    }

    //-------------点击系列——限制更改模块------------//
    public void OnPointerDown(PointerEventData eventData)
    {
        // A guard with nothing after it; the other three handlers follow the same pattern and
        // change no state.
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }
    }
    
    public void OnPointerExit(PointerEventData eventData)
    {
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }
    }
}
