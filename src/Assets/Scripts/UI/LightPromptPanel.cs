/*
 * Shows a short prompt that scales in and hides after three seconds, on a click on the panel, or
 * on any left mouse press anywhere once one second has passed. Each Show clears the previous
 * prompt's tweens first, so a new message restarts its timers.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlenia.UI;
using DG.Tweening;

public class LightPromptPanel : Panel
{
    public static LightPromptPanel Instance;

    private const float AUTO_HIDE_TIME = 3f;

	/// <summary>
	/// Grace period before a press anywhere can hide the prompt.
	/// </summary>
	private const float GLOBAL_CLICK_HIDE_DELAY_TIME = 1f;

    public Text contentText;

    private Vector2 startScale = new Vector2(0.2f, 0.2f);

    private Tween autoHideTween;

	private bool clickHide;

	private float globalClickHideTimer;

	private void Update()
	{
		if (false == clickHide)
		{
			return;
		}

		// Presses within the grace period are ignored.
		if (globalClickHideTimer > 0)
		{
			globalClickHideTimer -= Time.deltaTime;

			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			clickHide = false;

			Hide();
		}
	}

	protected override void Init()
    {
        base.Init();

        Instance = this;
    }

    public void Show(string content, bool autoHide = true, bool clickHide = true)
	{
        Clear();

		this.clickHide = clickHide;
		globalClickHideTimer = GLOBAL_CLICK_HIDE_DELAY_TIME;

        contentText.text = content;

        // Starts at 0.2 and grows to full size over 0.5 s.
        transform.localScale = startScale;

        transform.DOScale(1f, 0.5f);

        if (autoHide)
        {
            autoHideTween = DOVirtual.DelayedCall(AUTO_HIDE_TIME, () =>
            {
                Hide();
            });
        }

        // The base Show runs only after text, scale and timers are set up.
        base.Show();
    }

    protected override void Clear()
    {
        base.Clear();

        if (null != autoHideTween)
        {
            autoHideTween.Kill();
            autoHideTween = null;
        }

        transform.DOKill();
    }

    public void HandleClick()
    {
	    // With clickHide false, only the auto-hide timer or another caller can close the prompt.
	    if (false == clickHide)
	    {
		    return;
	    }

        Hide();
    }
}
