/*
 * Plays the day-change wipe: the block image fills clockwise while showing the current day, then
 * the number changes and it unfills counterclockwise. Fast mode uses 0.2 s per half and hides at
 * once; otherwise each half takes 1 s and a 0.4 s delayed hide follows. The callback always runs
 * after Hide, and Clear kills any running fill and the pending hide.
 */
using DG.Tweening;
using Fenlenia.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class NextDayAnimation : Panel
{
    public static NextDayAnimation Instance;

    public Image blockImage;

    public Text dayText;

    public Tween delayHideTween;

    protected override void Init()
    {
        base.Init();

        Instance = this;
    }

    protected override void Clear()
    {
        base.Clear();

        // DOFillAmount tweens target the image, so this stops either fill half.
        blockImage.DOKill();

        if (null != delayHideTween)
        {
            delayHideTween.Kill();
            delayHideTween = null;
        }
    }

    public void StartAnimation(int day, bool fast, Action callback)
    {
        Show();

        // The day is zero-based: day 0 shows 1, then 2 after the first fill.
        dayText.text = (day + 1).ToString();
        blockImage.fillClockwise = true;
        blockImage.fillAmount = 0;

        float fillDuration = fast ? 0.2f : 1f;
        blockImage.DOFillAmount(1, fillDuration).OnComplete(() =>
        {
            dayText.text = (day + 2).ToString();
            blockImage.fillClockwise = false;
            blockImage.DOFillAmount(0, fillDuration).OnComplete(() =>
            {
                if (fast)
                {
                    Hide();

                    callback?.Invoke();

                    return;
                }

                // Kept in a field so Clear can cancel the delay; it nulls itself when it fires.
                delayHideTween = DOVirtual.DelayedCall(0.4f, () =>
                {
                    delayHideTween = null;

                    Hide();

                    callback?.Invoke();
                });
            });
        });
    }
}
