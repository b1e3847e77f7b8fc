/*
 * Drives a clock widget. It wraps a CountDownTimer for the time value and the completion callback,
 * swaps dull and glow GameObjects to show whether the clock is running, and spins two needles with
 * DOTween while it runs. The background glow's active state is the only record of running, and
 * IsTimerRunning and OnResume both read it, so Start, Pause and Stop must keep the three effects
 * in step.
 */
using UnityEngine;
using CommonLib;
using DG.Tweening;

public class Timer : MonoBehaviour
{
	[SerializeField]
	CountDownTimer timerText;

	[SerializeField]
	GameObject dullEffect;

	[SerializeField]
	GameObject glowEffect;

	[SerializeField]
	GameObject bgGlowEffect;

    [SerializeField]
    Transform smallNeedle;

    [SerializeField]
    Transform bigNeedle;

    public void SetTime(long timeInMilli, bool isCountDown = true)
	{
		// One CountDownTimer serves both directions; the flag picks which property receives the
		// value.
		if (isCountDown)
		{
			timerText.CountdownTimeInMilli = timeInMilli;
		}
		else{
			timerText.CountUpTimeInMilli = timeInMilli;
		}
	}

	public void SetCallback(CommonUtils.GenericCallback timeCompleteCallback)
	{
		timerText.SetCallback(timeCompleteCallback);
	}

	public void StartTimer()
	{
		dullEffect.SetActive(false);
		glowEffect.SetActive(true);
		bgGlowEffect.SetActive(true);
		timerText.StartCountdown();
        startNeedleAnimation();
    }

	public void PauseTimer()
	{
		dullEffect.SetActive(true);
		glowEffect.SetActive(false);
		bgGlowEffect.SetActive(false);
		timerText.PauseTimer();
        stopNeedleAnimation();
    }
    
	public void StopTimer(bool callback)
	{
		dullEffect.SetActive(true);
		glowEffect.SetActive(false);
		bgGlowEffect.SetActive(false);
		timerText.KillTimer(callback);
        stopNeedleAnimation();
    }

	public long GetTimeRemaining
	{
		// Always reads the countdown property, whichever direction SetTime was given.
		get { return timerText.CountdownTimeInMilli;}
	}

    private void stopNeedleAnimation()
    {
        // Kills any needle tweens without completing them, then snaps the needles to rest angles
        // of 270 and 0 degrees.
        DOTween.Kill(smallNeedle, false);
        DOTween.Kill(bigNeedle, false);
        smallNeedle.eulerAngles = new Vector3(0, 0, 270);
        bigNeedle.eulerAngles = new Vector3(0, 0, 0);
    }

    public void OnResume()
    {
        // Restarts the needle tweens only when the background glow marks the clock as running.
        if(IsTimerRunning)
        {
            startNeedleAnimation();
        }
    }

    private void startNeedleAnimation()
    {
        // Resetting first keeps a second loop from stacking on each needle. Incremental loops keep
        // the needles turning cycle after cycle instead of jumping back, one cycle every 6 s for
        // the small needle and every 0.5 s for the big one, and -1 means the loop never ends.
        stopNeedleAnimation();
        smallNeedle.DORotate(new Vector3(0, 0, 90), 6f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        bigNeedle.DORotate(new Vector3(0, 0, -180), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
    }

	public bool IsTimerRunning
    {
        get{ return bgGlowEffect.activeSelf;}
    }
}
