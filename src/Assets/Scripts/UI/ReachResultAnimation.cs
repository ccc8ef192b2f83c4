/*
 * Shows the result image zooming from 3× to normal size over one second, waits another second,
 * then hides and opens ResultPanel with the same result. Clear stops the zoom and any pending
 * delay.
 */
using Fenlenia.UI;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ReachResultAnimation : Panel
{
	public static ReachResultAnimation Instance;

	public Image resultImage;

	public RectTransform scaleContent;

	private Tween delayHideTween;

	protected override void Init()
	{
		base.Init();

		Instance = this;
	}

	protected override void Clear()
	{
		base.Clear();

		scaleContent.DOKill();

		if (null != delayHideTween)
		{
			delayHideTween.Kill();
			delayHideTween = null;
		}
	}

	protected override void AfterShow(params object[] args)
	{
		base.AfterShow(args);

		// args[0] must be a boxed int; it picks the sprite at Result/<result>.
		int result = (int)args[0];

		resultImage.sprite = Resources.Load<Sprite>("Result/" + result);

		scaleContent.localScale = new Vector2(3, 3);
		scaleContent.DOScale(Vector2.one, 1).OnComplete(() =>
		{
			// Stored so Clear can cancel it before it opens the result panel.
			delayHideTween = DOVirtual.DelayedCall(1f, () =>
			{
				delayHideTween = null;

				Hide();

				ResultPanel.Instance.Show(result);
			});
		});
	}
}
