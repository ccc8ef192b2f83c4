/*
 * Base lifecycle for panels. Awake calls the subclass Init and then hides the object. Show
 * activates the panel and then calls AfterShow with its arguments. Hide deactivates the panel,
 * calls Clear and then AfterHide, which runs the optional callback.
 */
using System;
using UnityEngine;

namespace Fenlenia.UI
{
    /// <summary>
    /// 界面面板基类：Awake时初始化后隐藏（Instance已设置），Show显示后调用AfterShow，Hide隐藏后清理并调用AfterHide
    /// </summary>
    public class Panel : MonoBehaviour
    {
        protected virtual void Awake()
        {
            // Init runs while the object is still active, before it is hidden.
            Init();
            gameObject.SetActive(false);
        }

        public void Show(params object[] args)
        {
            gameObject.SetActive(true);
            AfterShow(args);
        }

        public void Hide(Action callback = null)
        {
            // 已隐藏的面板不再重复清理和回调
            if (!IsShown())
            {
                // A callback passed while the panel is already hidden is never invoked, because
                // AfterHide is not reached.
                return;
            }
            gameObject.SetActive(false);
            Clear();
            AfterHide(callback);
        }

        public bool IsShown()
        {
            // activeSelf ignores parents, so a panel under an inactive parent still counts as
            // shown.
            return gameObject.activeSelf;
        }

        protected virtual void Init()
        {
        }

        protected virtual void Clear()
        {
        }

        protected virtual void AfterShow(params object[] args)
        {
        }

        protected virtual void AfterHide(Action callback = null)
        {
            callback?.Invoke();
        }
    }
}
