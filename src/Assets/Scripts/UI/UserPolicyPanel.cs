/*
 * Asks for agreement to the user terms. Agreeing saves a flag to PlayerPrefs, hides the panel and
 * runs the callback, while refusing quits the application.
 */
using System;
using Fenlenia.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 用户协议与隐私政策：同意后记录并继续，拒绝则退出游戏
/// </summary>
public class UserPolicyPanel : Panel
{
    private const string TEXT_USER_POLICY = "欢迎来到本游戏！请您仔细阅读《用户协议》和《隐私政策》，同意后开始游戏。";

    public static UserPolicyPanel Instance;

    public Text contentText;

    private Action onAgree;

    protected override void Init()
    {
        base.Init();

        Instance = this;

        contentText.text = TEXT_USER_POLICY;
    }

    public void Show(Action onAgree)
    {
        this.onAgree = onAgree;

        Show();
    }

    public void HandleAgreeButton()
    {
        // The flag is saved before Hide and before the callback, so it is already stored when
        // onAgree runs.
        PlayerPrefs.SetInt(Constant.KEY_AGREE_USER_PRIVACY, 1);
        PlayerPrefs.Save();

        Hide();

        // If no callback was given, agreeing only records the flag and hides the panel.
        onAgree?.Invoke();
    }

    public void HandleRefuseButton()
    {
        Application.Quit();
    }
}
