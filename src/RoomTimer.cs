/*
 * Countdown room action: after StartTiming, Update adds frame time until TimerTargetTime is
 * reached, and then StopTiming fires OnTimeOverEvent once and clears it.
 */
using UnityEngine;

public class RoomTimer : RoomActions.BasicRoomAction
{
    [Tooltip("倒计时目标时间")]
    public float TimerTargetTime = 30f;
    protected float passedTime;
    protected float remainTime;
    protected bool TimerFlag;

    public delegate void OnTimeOverHandle();
    public OnTimeOverHandle OnTimeOverEvent;

    protected override void Update() {
        base.Update();
        if (TimerFlag) {
            passedTime += Time.deltaTime;
            remainTime = TimerTargetTime - passedTime;
            // Overshoot is discarded because StopTiming clamps passedTime to the target and
            // remainTime to 0.
            if(passedTime >= TimerTargetTime) {
                StopTiming();
            }
        }
    }

    public void StartTiming() {
        TimerFlag = true;
        // Calling this while the timer runs restarts it from full time.
        passedTime = 0;
        remainTime = TimerTargetTime;
    }

    protected virtual void StopTiming() {
        TimerFlag = false;
        passedTime = TimerTargetTime;
        remainTime = 0;
        if(OnTimeOverEvent != null) {
            OnTimeOverEvent();
            // Handlers are removed after firing, so a restarted timer needs them added again.
            OnTimeOverEvent = null;
        }
    }
}
