/*
 * Static coroutine helpers that animate position, scale or alpha without creating DOTween tweens.
 * Each one reads the start value, samples DOTween's EaseManager for an eased ratio every frame,
 * and writes start plus delta times ratio. After the loop it writes the exact target and runs the
 * optional callback. Nothing happens until the caller runs the returned IEnumerator, usually with
 * StartCoroutine, and stopping it early leaves the value mid-way with no callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class TweenAnim
{
    // 从位移层面上做的易动效果
    public static IEnumerator DoMove(Transform _tran, Vector3 _finalValue, float _duration, Ease _easeType, System.Action _onComplete = null)
    {
        // The delta is taken once from the start, and the whole world position is written every
        // frame, so outside changes during the run are overwritten.
        float passedTime = 0;
        float difX = _finalValue.x - _tran.position.x;
        float difY = _finalValue.y - _tran.position.y;
        float difZ = _finalValue.z - _tran.position.z;
        Vector3 oriPos = _tran.position;
        while (passedTime < _duration)
        {
            // The ratio is 0 at time 0 and 1 at duration; back or elastic eases go past that range
            // and overshoot. With Linear, moving x from 2 to 10 over 1 s gives x=4 at 0.25 s. The
            // null argument means no custom ease function.
            var ratio = DG.Tweening.Core.Easing.EaseManager.Evaluate(_easeType, null, passedTime, _duration, DOTween.defaultEaseOvershootOrAmplitude, DOTween.defaultEasePeriod);
            var ratioV3 = new Vector3(difX * ratio + oriPos.x, difY * ratio + oriPos.y, difZ * ratio + oriPos.z);
            _tran.position = ratioV3;

            // Uses scaled deltaTime, so the loop never ends while Time.timeScale is 0. The last
            // sampled ratio is below 1, and the write after the loop makes up the rest.
            passedTime += Time.deltaTime;
            yield return null;
        }
        // This is the only write when duration is 0 or less, because the loop is then skipped.
        _tran.position = _finalValue;

        _onComplete?.Invoke();
    }

    public static IEnumerator DoMoveX(Transform _tran, float _finalValue, float _duration, Ease _easeType, System.Action _onComplete = null)
    {
        float passedTime = 0;
        // Only x is eased; y and z are re-read each frame, so other code can move those axes at
        // the same time.
        float dif = _finalValue - _tran.position.x;
        float oriPosX = _tran.position.x;

        while (passedTime < _duration)
        {
            var ratio = DG.Tweening.Core.Easing.EaseManager.Evaluate(_easeType, null, passedTime, _duration, DOTween.defaultEaseOvershootOrAmplitude, DOTween.defaultEasePeriod);
            var ratioX = dif * ratio + oriPosX;
            _tran.position = new Vector3(ratioX, _tran.position.y, _tran.position.z);

            passedTime += Time.deltaTime;
            yield return null;
        }
        _tran.position = new Vector3(_finalValue, _tran.position.y, _tran.position.z);

        _onComplete?.Invoke();
    }

    public static IEnumerator DoMoveY(Transform _tran, float _finalValue, float _duration, Ease _easeType, System.Action _onComplete = null)
    {
        float passedTime = 0;
        // Same scheme as DoMoveX, applied to y; x and z follow their live values.
        float dif = _finalValue - _tran.position.y;
        float oriPosY = _tran.position.y;

        while (passedTime < _duration)
        {
            var ratio = DG.Tweening.Core.Easing.EaseManager.Evaluate(_easeType, null, passedTime, _duration, DOTween.defaultEaseOvershootOrAmplitude, DOTween.defaultEasePeriod);
            var ratioY = dif * ratio + oriPosY;
            _tran.position = new Vector3(_tran.position.x, ratioY, _tran.position.z);

            passedTime += Time.deltaTime;
            yield return null;
        }
        _tran.position = new Vector3(_tran.position.x, _finalValue, _tran.position.z);

        _onComplete?.Invoke();
    }

    // 向上/下 移动changeValue值
    public static IEnumerator DoLocalMoveY(Transform tran, float changeValue, float duration, Ease easeType, System.Action onComplete = null)
    {
        float passedTime = 0;
        // Moves by changeValue relative to the starting world y, not to a target: a start of 3
        // with changeValue -2 ends at 1. It reads and writes Transform.position.
        float oriPosY = tran.position.y;
        while (passedTime < duration)
        {
            var ratio = DG.Tweening.Core.Easing.EaseManager.Evaluate(easeType, null, passedTime, duration, DOTween.defaultEaseOvershootOrAmplitude, DOTween.defaultEasePeriod);
            var ratioY = changeValue * ratio + oriPosY;
            tran.position = new Vector3(tran.position.x, ratioY, tran.position.z);

            passedTime += Time.deltaTime;
            yield return null;
        }
        tran.position = new Vector3(tran.position.x, oriPosY + changeValue, tran.position.z);

        onComplete?.Invoke();
    }

    // 从缩放层面做动效
    public static IEnumerator DoScale(Transform tran, Vector3 finalValue, float duration, Ease easeType, System.Action onComplete = null)
    {
        float passedTime = 0;
        // Works on localScale, so the parent's scale still multiplies the result.
        float difX = finalValue.x - tran.localScale.x;
        float difY = finalValue.y - tran.localScale.y;
        float difZ = finalValue.z - tran.localScale.z;
        Vector3 oriScale = tran.localScale;
        while (passedTime < duration)
        {
            var ratio = DG.Tweening.Core.Easing.EaseManager.Evaluate(easeType, null, passedTime, duration, DOTween.defaultEaseOvershootOrAmplitude, DOTween.defaultEasePeriod);
            var ratioV3 = new Vector3(difX * ratio + oriScale.x, difY * ratio + oriScale.y, difZ * ratio + oriScale.z);
            tran.localScale = ratioV3;

            passedTime += Time.deltaTime;
            yield return null;
        }
        tran.localScale = finalValue;

        onComplete?.Invoke();
    }


    public static IEnumerator DoScaleX(Transform _tran, float _finalValue, float _duration, Ease _easeType, System.Action _onComplete = null, bool _effectByTimeScale = true)
    {
        float passedTime = 0;
        float dif = _finalValue - _tran.localScale.x;
        float oriScaleX = _tran.localScale.x;

        while (passedTime < _duration)
        {
            var ratio = DG.Tweening.Core.Easing.EaseManager.Evaluate(_easeType, null, passedTime, _duration, DOTween.defaultEaseOvershootOrAmplitude, DOTween.defaultEasePeriod);
            var ratioX = dif * ratio + oriScaleX;
            _tran.localScale = new Vector3(ratioX, _tran.localScale.y, _tran.localScale.z);

            // With the flag false, time advances by unscaledDeltaTime, so the animation keeps
            // running while Time.timeScale is 0.
            passedTime += _effectByTimeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            yield return null;
        }
        _tran.localScale = new Vector3(_finalValue, _tran.localScale.y, _tran.localScale.z);

        _onComplete?.Invoke();
    }

    public static IEnumerator DoScaleY(Transform _tran, float _finalValue, float _duration, Ease _easeType, System.Action _onComplete = null, bool _effectByTimeScale = true)
    {
        float passedTime = 0;
        // Same as DoScaleX, applied to y; x and z keep their live values each frame.
        float dif = _finalValue - _tran.localScale.y;
        float oriScaleY = _tran.localScale.y;

        while (passedTime < _duration)
        {
            var ratio = DG.Tweening.Core.Easing.EaseManager.Evaluate(_easeType, null, passedTime, _duration, DOTween.defaultEaseOvershootOrAmplitude, DOTween.defaultEasePeriod);
            var ratioY = dif * ratio + oriScaleY;
            _tran.localScale = new Vector3(_tran.localScale.x, ratioY, _tran.localScale.z);

            passedTime += _effectByTimeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            yield return null;
        }
        _tran.localScale = new Vector3(_tran.localScale.x, _finalValue, _tran.localScale.z);

        _onComplete?.Invoke();
    }


    public static IEnumerator DoFade(Text text, float finalValue, float duration, Ease easeType, System.Action onComplete = null, bool effectByTimeScale = true)
    {
        float passedTime = 0;
        // RGB is captured at the start and held through the loop, so a colour change by other code
        // mid-fade is overwritten; only the final write uses the live RGB. With Linear, fading
        // alpha from 1 to 0 gives 0.5 halfway.
        Color colorO = text.color;
        float alphaOffset = finalValue - colorO.a;
        float originAlpha = colorO.a;

        while (passedTime < duration)
        {
            var ratio = DG.Tweening.Core.Easing.EaseManager.Evaluate(easeType, null, passedTime, duration, DOTween.defaultEaseOvershootOrAmplitude, DOTween.defaultEasePeriod);
            colorO = new Color(colorO.r, colorO.g, colorO.b, originAlpha + alphaOffset * ratio);
            text.color = colorO;

            passedTime += effectByTimeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            yield return null;
        }
        text.color = new Color(text.color.r, text.color.g, text.color.b, finalValue);

        onComplete?.Invoke();
    }
    /// <summary>
    /// Same as the Text overload, applied to an Image's colour.
    /// </summary>
    public static IEnumerator DoFade(Image img, float finalValue, float duration, Ease easeType, System.Action onComplete = null, bool effectByTimeScale = true)
    {
        float passedTime = 0;
        Color colorO = img.color;
        float alphaOffset = finalValue - colorO.a;
        float originAlpha = colorO.a;

        while (passedTime < duration)
        {
            var ratio = DG.Tweening.Core.Easing.EaseManager.Evaluate(easeType, null, passedTime, duration, DOTween.defaultEaseOvershootOrAmplitude, DOTween.defaultEasePeriod);
            colorO = new Color(colorO.r, colorO.g, colorO.b, originAlpha + alphaOffset * ratio);
            img.color = colorO;

            passedTime += effectByTimeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            yield return null;
        }
        img.color = new Color(img.color.r, img.color.g, img.color.b, finalValue);

        onComplete?.Invoke();
    }

    /// <summary>
    /// Same as the Text overload, for TextMesh Pro text.
    /// </summary>
    public static IEnumerator DoFade(TMP_Text text, float finalValue, float duration, Ease easeType, System.Action onComplete = null, bool effectByTimeScale = true)
    {
        float passedTime = 0;
        Color colorO = text.color;
        float alphaOffset = finalValue - colorO.a;
        float originAlpha = colorO.a;

        while (passedTime < duration)
        {
            var ratio = DG.Tweening.Core.Easing.EaseManager.Evaluate(easeType, null, passedTime, duration, DOTween.defaultEaseOvershootOrAmplitude, DOTween.defaultEasePeriod);
            colorO = new Color(colorO.r, colorO.g, colorO.b, originAlpha + alphaOffset * ratio);
            text.color = colorO;

            passedTime += effectByTimeScale ? Time.deltaTime : Time.unscaledDeltaTime;
            yield return null;
        }
        text.color = new Color(text.color.r, text.color.g, text.color.b, finalValue);

        onComplete?.Invoke();
    }
}
