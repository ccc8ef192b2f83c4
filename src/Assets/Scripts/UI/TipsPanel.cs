/*
 * Bubble panel that moves its content to a given position, sets the text before showing, and hides
 * when clicked.
 */
using Fenlenia.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 提示气泡：在指定位置显示一段文字，点击后关闭
/// </summary>
public class TipsPanel : Panel
{
    public static TipsPanel Instance;

    public RectTransform contentTransform;

    public Text contentText;

    protected override void Init()
    {
        base.Init();

        Instance = this;
    }

    public void Show(Vector3 position, string content)
    {
        contentTransform.position = position;
        contentText.text = content;

        // This resolves to the base Show with no arguments.
        Show();
    }

    public void HandleClickHide()
    {
        Hide();
    }
}
