/*
 * Turns off the assigned Animator and Image when Close is called or the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
//本物由动画事件设定为关闭组件
public class AnimEventClose : MonoBehaviour {

    public Animator Anim;
    public Image Img;
    public void Close()
    {
        Anim.enabled=false;
        Img.enabled=false;
    }
    void OnDisable()
    {
        Close();
    }
}
