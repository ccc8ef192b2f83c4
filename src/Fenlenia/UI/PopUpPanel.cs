/*
 * Adds a pop-up scale animation to Panel. Each show starts at half scale and tweens to full size
 * over 0.3 seconds, and hiding kills the tween and restores full scale.
 */
using DG.Tweening;
using UnityEngine;

namespace Fenlenia.UI
{
    /// <summary>
    /// 弹出式面板：显示时由小放大弹出
    /// </summary>
    public class PopUpPanel : Panel
    {
        private const float POP_UP_TIME = 0.3f;

        private Vector2 startScale = new Vector2(0.5f, 0.5f);

        protected override void Clear()
        {
            base.Clear();
            transform.DOKill();
            // Leaves a panel hidden mid-tween at full scale.
            transform.localScale = Vector3.one;
        }

        protected override void AfterShow(params object[] args)
        {
            base.AfterShow(args);
            // Killing first stops a previous pop-up tween when Show is called again mid-animation.
            transform.DOKill();
            transform.localScale = startScale;
            transform.DOScale(1f, POP_UP_TIME);
        }
    }
}
