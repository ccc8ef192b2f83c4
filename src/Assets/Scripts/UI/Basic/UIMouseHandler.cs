/*
 * Turns pointer down, up and exit into press, click and long-press events. While the pointer is
 * held and enableLongPress is set, Update counts the time and fires onLongPress once after 0.6 s.
 * Release then fires onLongClick instead of onClick. Leaving while held ends the press without a
 * click, and fires onCancelLongPress only if a long press had already happened.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 按钮鼠标事件：按下、点击、长按（按住超过长按时间）、长按后松开、长按中移出
/// </summary>
public class UIMouseHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    private const float LONG_PRESS_TIME = 0.6f;

    public bool enableLongPress;

    public event Action onPress;
    public event Action onClick;
    public event Action onLongPress;
    public event Action onLongClick;
    public event Action onCancelLongPress;

    private bool pressing;
    private bool longPressed;
    private float pressTimer;

    private void Update()
    {
        if (!pressing || !enableLongPress || longPressed)
        {
            return;
        }
        pressTimer += Time.deltaTime;
        if (pressTimer >= LONG_PRESS_TIME)
        {
            longPressed = true;
            onLongPress?.Invoke();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pressing = true;
        longPressed = false;
        pressTimer = 0;
        onPress?.Invoke();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A release after the pointer has already left gives no click.
        if (!pressing)
        {
            return;
        }
        pressing = false;
        if (longPressed)
        {
            onLongClick?.Invoke();
        }
        else
        {
            onClick?.Invoke();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!pressing)
        {
            return;
        }
        pressing = false;
        if (longPressed)
        {
            onCancelLongPress?.Invoke();
        }
    }
}
