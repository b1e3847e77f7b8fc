/*
 * Shows a millisecond countdown or count-up on a legacy Text label, a TextMeshPro label, or both.
 * Setting CountdownTimeInMilli or CountUpTimeInMilli fixes the start value, the direction and a
 * wall-clock start stamp, and StartCountdown then begins ticking. Each FixedUpdate steps the value
 * by the frame time and resyncs it from the wall clock after about 10 seconds or after an
 * application pause. It also fires up to three intermediate callbacks as set times are crossed,
 * and invokes the completion callback when the countdown reaches zero or the count-up reaches its
 * end time. showPresentTime writes the value after every change and can pause the timer for large
 * values.
 */
using CommonLib;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

class CountDownTimer : MonoBehaviour {
    [SerializeField]
    TextMeshProUGUI countDownTextMeshPro;

    [SerializeField]
    Text countDownText;

    private bool countDown = true;

    private string prefix = "";
    private string postfix = "";

    private long threshold = -1;

    private long countdownTimeInMilli;
    private bool startCountdown;
    private long countUpEndTime;
    private CommonUtils.GenericCallback countdownCompleteCallback;
    private CommonUtils.GenericCallbackWithData intermediateCallback;
    private long firstCallTime;
    private long secondCallTime;
    private long thirdCallTime;
    private bool showFullCountdown;

    private long startDateTimeInMilli;
    private long startTimeValueInMilli;

    private long timeCheckThreshold;
    /// <summary>
    /// Used in two ways: as 10000 ms of accumulated frame time between wall-clock resyncs, and as
    /// the divisor that turns DateTime ticks (100 ns each) into milliseconds.
    /// </summary>
    private readonly long TIME_CHECK_THRESHOLD = 10000;
    public bool ShowHours { get; set; } = true;



    //Called by Unity.
    void Awake() {
        // Shows the initial value, which is 0 unless one was set, before anything starts.
        showPresentTime();
    }

    /// <summary>
    /// Prefix used for the side glass UI
    /// </summary>
    public string Prefix { set { prefix = value; } }

    /// <summary>
    /// Postfix used for the side glass UI
    /// </summary>
    public string Postfix { set { postfix = value; } }

    /// <summary>
    /// If this is true the timer displays the complete time
    /// 23:34:30 - complete time
    /// 31:30    - not complete time
    /// </summary>
    public bool ShowFullCountDown { set { showFullCountdown = value; } }

    /// <summary>
    /// Pass in a time in milli seconds
    /// If the displayTimeinMillis is bigger than this value no time left will be shown
    /// and replaced with the threshold time.
    /// By default there is no threshold (-1)
    /// </summary>
    public long Threshold { set { threshold = value; } }

    public long StartDateTimeInMilli { set { startDateTimeInMilli = value; } }

    //Time remaining in millisecond in count down
    public long CountdownTimeInMilli {
        get { return countdownTimeInMilli; }
        set {
            // Stores raw ticks, not milliseconds; elapsed ticks are divided by
            // TIME_CHECK_THRESHOLD later. The timer does not run until StartCountdown is called.
            startDateTimeInMilli = DateTime.UtcNow.Ticks;
            countdownTimeInMilli = value;
            startTimeValueInMilli = value;
            countDown = true;
            showPresentTime();
        }
    }

    //Time remaining in millisecond in count up
    public long CountUpTimeInMilli {
        get { return countdownTimeInMilli; }
        set {
            startDateTimeInMilli = DateTime.UtcNow.Ticks;
            countdownTimeInMilli = value;
            startTimeValueInMilli = value;
            countDown = false;
            showPresentTime();
        }
    }

    /// <summary>
    /// End time for count up timer; Pass -1 for no end time on count up timer
    /// </summary>
    public long CountUpEndTime { set { countUpEndTime = value; } }

    /// <summary>
    /// Pass in the callback to invoke when counldown completes or count up reaches the specified end time.
    /// </summary>
    public void SetCallback(CommonUtils.GenericCallback countdownCompleteCallback) {
        this.countdownCompleteCallback = countdownCompleteCallback;
    }

    /// <summary>
    /// Streak specific.
    /// Pass in the callback to invoke when the timer reaches specific time.
    /// Max 3 custom time checks
    /// </summary>
    public void SetIntermediateCallbacks(CommonUtils.GenericCallbackWithData intermediateCallback,
                                            long firstCallTime, long secondCallTime = 0, long thirdCallTime = 0) {
        this.intermediateCallback = intermediateCallback;
        this.firstCallTime = firstCallTime;
        this.secondCallTime = secondCallTime;
        this.thirdCallTime = thirdCallTime;
    }

    public void StartCountdown() {
        timeCheckThreshold = 0;
        startCountdown = true;
        // Adds or subtracts the wall-clock time since the value was set, so time spent paused also
        // counts. For example, 60000 set and 30,000,000 ticks (3 s) later gives 60000 - 3000 =
        // 57000.
        countdownTimeInMilli = startTimeValueInMilli + ((countDown) ? -1 : 1) * (DateTime.UtcNow.Ticks - startDateTimeInMilli) / TIME_CHECK_THRESHOLD;
    }

    public void PauseTimer() {
        startCountdown = false;
    }

    public bool IsTimerRunning { get { return startCountdown; } }

    public void KillTimer(bool callback = false) {
        // Passing true keeps the completion callback registered for a later run; KillTimer never
        // invokes it itself.
        if (callback == false) {
            countdownCompleteCallback = null;
        }
        intermediateCallback = null;
        countdownTimeInMilli = 0;
        startCountdown = false;
        showPresentTime();
    }

    //Called by Unity every physics cycle.
    void FixedUpdate() {
        calculateTime();
    }

    private void calculateTime() {
        if (startCountdown) {
            if (countDown) {
                if (countdownTimeInMilli > 0) {
                    // Inside FixedUpdate, Time.deltaTime is the fixed step, so 0.02 s gives 20 ms.
                    long deltaTime = (long)(Time.deltaTime * 1000);
                    long newTime = countdownTimeInMilli - deltaTime;
                    timeCheckThreshold += deltaTime;
                    // Once more than 10000 ms of steps have accumulated, the frame-based value is
                    // replaced by one computed from elapsed wall-clock ticks. This recovers time
                    // lost while the app was not stepping.
                    if (timeCheckThreshold > TIME_CHECK_THRESHOLD) {
                        //To avoid alt-tab case.
                        newTime = startTimeValueInMilli - ((DateTime.UtcNow.Ticks - startDateTimeInMilli) / TIME_CHECK_THRESHOLD);
                        timeCheckThreshold = 0;
                    }
                    if (intermediateCallback != null) {
                        // Only one intermediate callback fires per step, checked in order, and a
                        // time of 0 disables its slot. For example, firstCallTime 5000 with a step
                        // from 5010 to 4990 fires with 5000.
                        if (firstCallTime > 0 && countdownTimeInMilli >= firstCallTime && newTime <= firstCallTime) {
                            intermediateCallback(firstCallTime);
                        } else if (secondCallTime > 0 && countdownTimeInMilli >= secondCallTime && newTime <= secondCallTime) {
                            intermediateCallback(secondCallTime);
                        } else if (thirdCallTime > 0 && countdownTimeInMilli >= thirdCallTime && newTime <= thirdCallTime) {
                            intermediateCallback(thirdCallTime);
                        }
                    }
                    countdownTimeInMilli = newTime;
                    showPresentTime();
                } else {
                    startCountdown = false;
                    countdownTimeInMilli = 0;
                    showPresentTime();
                    countdownCompleteCallback?.Invoke();
                }
            } else {
                // An end time of 0 or below means the count-up never completes on its own.
                if (countUpEndTime > 0 && countdownTimeInMilli >= countUpEndTime) {
                    startCountdown = false;
                    countdownTimeInMilli = countUpEndTime;
                    showPresentTime();
                    countdownCompleteCallback?.Invoke();
                } else {
                    long deltaTime = (long)(Time.deltaTime * 1000);
                    long newTime = countdownTimeInMilli + deltaTime;
                    timeCheckThreshold += deltaTime;
                    if (timeCheckThreshold > TIME_CHECK_THRESHOLD) {
                        //To avoid alt-tab case.
                        newTime = startTimeValueInMilli + ((DateTime.UtcNow.Ticks - startDateTimeInMilli) / TIME_CHECK_THRESHOLD);
                        timeCheckThreshold = 0;
                    }
                    if (intermediateCallback != null) {
                        // Mirrors the countdown check: a callback fires when a step rises to or
                        // past its set time.
                        if (firstCallTime > 0 && countdownTimeInMilli <= firstCallTime && newTime >= firstCallTime) {
                            intermediateCallback(firstCallTime);
                        } else if (secondCallTime > 0 && countdownTimeInMilli <= secondCallTime && newTime >= secondCallTime) {
                            intermediateCallback(secondCallTime);
                        } else if (thirdCallTime > 0 && countdownTimeInMilli <= thirdCallTime && newTime >= thirdCallTime) {
                            intermediateCallback(thirdCallTime);
                        }
                    }
                    countdownTimeInMilli = newTime;
                    showPresentTime();
                }
            }
        }
    }

    void showPresentTime() {
        string displayText;

        // Above a positive threshold, the value is shown without the full format and the timer is
        // paused.
        if (threshold > 0 && countdownTimeInMilli > threshold) {
            displayText = Utilities.GetLeftOverTimeDisplay(countdownTimeInMilli, false, false, ShowHours);
            PauseTimer();
        } else {
            displayText = Utilities.GetLeftOverTimeDisplay(countdownTimeInMilli, showFullCountdown, false, ShowHours);

            long timeInSeconds = countdownTimeInMilli / 1000;
            // Without the full format, values over CommonConstants.SECONDS_IN_THREE_HOURS seconds
            // also pause the timer, so the shown value stays fixed.
            if (!showFullCountdown && timeInSeconds > CommonConstants.SECONDS_IN_THREE_HOURS) {
                PauseTimer();
            }
        }

        if (countDownText != null) {
            countDownText.text = prefix + displayText + postfix;
        }
        if (countDownTextMeshPro != null) {
            countDownTextMeshPro.text = prefix + displayText + postfix;
        }
    }

    void OnApplicationPause(bool pause) {
        // Forces a wall-clock resync on the next running step, whether the app is pausing or
        // resuming.
        timeCheckThreshold = TIME_CHECK_THRESHOLD + 1;
    }
}
