/*
 * Routes login, logout, anti-addiction checks and app pause and quit events to the TapTap SDK when
 * Constant.pf selects TapTap; on other platforms it just sets the DataBinder Login and
 * AntiAddictionChecked flags directly. Init must run before Login so the SDK and the
 * anti-addiction kit are configured. On TapTap, a login reuses the current user or opens a TapTap
 * login, sets Login, and then starts the anti-addiction kit with the user's ObjectId.
 * AntiAddictionChecked only becomes true later, in OnTapTapAntiAddictionCallback. Those two flags
 * are the state the rest of the game reads from here.
 */
using UnityEngine;
using TapTap.Bootstrap;
using TapTap.Common;
using DG.Tweening;
using LeanCloud.Storage;
using Plugins.AntiAddictionUIKit;

public class LoginManager
{
    /// <summary>
    /// Single shared instance created at class load; MainMenu reaches every method through it.
    /// </summary>
    public static LoginManager Instance = new LoginManager();

    // TapTap
    private const string tapClientId = "YOUR_TAP_CLIENT_ID";

    public void Init()
    {
        if (Constant.pf == Constant.PF_TAPTAP)
        {
            InitTapTap();
        }
    }

    /// <summary>
    /// On platforms other than TapTap, both flags turn true at once, so the menu unlocks with no
    /// external check.
    /// </summary>
    public void Login()
    {
        if (Constant.pf == Constant.PF_TAPTAP)
        {
            LoginTapTap();
        }
        else
        {
            DataBinder.Instance.Login = true;
            DataBinder.Instance.AntiAddictionChecked = true;
        }
    }

    /// <summary>
    /// On TapTap this reruns the whole login path, because that is where the anti-addiction kit is
    /// started for the player.
    /// </summary>
    public void AntiAddictionCheck()
    {
        if (Constant.pf == Constant.PF_TAPTAP)
        {
            LoginTapTap();
        }
        else
        {
            DataBinder.Instance.AntiAddictionChecked = true;
        }
    }

    public void Logout()
    {
        if (Constant.pf == Constant.PF_TAPTAP)
        {
            LogoutTapTap();
        }
        else
        {
            DataBinder.Instance.Login = false;
            DataBinder.Instance.AntiAddictionChecked = false;
        }
    }

    public void OnPause(bool pauseStatus)
    {
        if (Constant.pf == Constant.PF_TAPTAP)
        {
            OnPauseTapTap(pauseStatus);
        }
    }

    public void OnQuit()
    {
        if (Constant.pf == Constant.PF_TAPTAP)
        {
            OnQuitTapTap();
        }
    }

    private void InitTapTap()
    {
        TapBootstrap.Init(new TapConfig.Builder()
            .ClientID(tapClientId)//开发者中心->应用详情->游戏服务->基础配置->Client ID
            .ClientToken("YOUR_TAP_CLIENT_TOKEN")//开发者中心->应用详情->游戏服务->基础配置->Client Token
            .ServerURL("https://tds-server.example")//开发者中心->应用详情->游戏服务->数据存储->应用 ID->请求域名
            .RegionType(RegionType.CN)
            .ConfigBuilder());

        // OnTapTapAntiAddictionCallback is the only place that marks the check as passed; the
        // second lambda only logs errors reported by the kit.
        AntiAddictionUIKit.Init(tapClientId, true,
                    true,
                    false,//调试模式:是否使用沙箱环境
                    OnTapTapAntiAddictionCallback,
                    (string exception) =>
                    {
                        Debug.Log("taptap防沉迷异常：" + exception);
                    });
    }

    /// <summary>
    /// Declared async void, so callers cannot await it and the flags change some time after Login
    /// returns; every failure is caught inside, but only a TapException is logged.
    /// </summary>
    private async void LoginTapTap()
    {
        try
        {
            Debug.Log("taptap获取用户登录信息");

            // A user already signed in from an earlier session skips the login prompt.
            TDSUser tdsUser = await TDSUser.GetCurrent();
            if (tdsUser == null)
            {
                Debug.Log("taptap未登录，发起登录请求");
                tdsUser = await TDSUser.LoginWithTapTap();
                Debug.Log(string.Format("taptap登录成功:{0}", tdsUser));

                object nickName = tdsUser["nickname"];
                object avatar = tdsUser["avatar"];
            }
            else
            {
                Debug.Log("taptap已登录");
            }

            // Set before Startup, so the menu can show as logged in while the anti-addiction check
            // is still pending.
            DataBinder.Instance.Login = true;

            string playerID = tdsUser.ObjectId;
            AntiAddictionUIKit.Startup(true, playerID);
        }
        catch (System.Exception ex)
        {
            if (ex is TapException tapException)
            {
                Debug.Log(string.Format("taptap登录异常，code:{0} message:{1}", tapException.code, tapException.message));
                // The code treats code 80002 as the player cancelling the login; like any other
                // failure, it leaves both flags unchanged.
                if (tapException.code == 80002)
                {
                    Debug.Log("taptap登录取消");
                }
            }

        }
    }

    private async void LogoutTapTap()
    {
        // Both flags are cleared only after the SDK logout completes.
        await TDSUser.Logout();
        DataBinder.Instance.Login = false;
        AntiAddictionUIKit.Logout();
        DataBinder.Instance.AntiAddictionChecked = false;
        Debug.Log("taptap已登出");
    }

    private void OnPauseTapTap(bool pauseStatus)
    {
        // Pause and resume are not reported to the kit until a check has passed.
        if (!DataBinder.Instance.antiAddictionChecked)
        {
            return;
        }
        if (pauseStatus)
        {
            AntiAddictionUIKit.EnterGame();
        }
        else
        {
            AntiAddictionUIKit.LeaveGame();
        }
    }

    private void OnQuitTapTap()
    {
        AntiAddictionUIKit.LeaveGame();
        Debug.Log("taptap已退出防沉迷");
    }

    //处理防沉迷回调
    private void OnTapTapAntiAddictionCallback(AntiAddictionCallbackData antiAddictionCallbackData)
    {
        int code = antiAddictionCallbackData.code;
        MsgExtraParams extras = antiAddictionCallbackData.extras;
        if (extras != null)
        {
            Debug.Log(string.Format("taptap防沉迷结果：{0}, {1}", code, extras.description));
        }
        else
        {
            Debug.Log(string.Format("taptap防沉迷结果：{0}", code));
        }
        // Codes 500 and 1095 are handled the same way; any other code leaves AntiAddictionChecked
        // as it was.
        switch (code)
        {
            case 500: //防沉迷校验通过
                AntiAddictionUIKit.EnterGame();
                DataBinder.Instance.AntiAddictionChecked = true;
                break;
            case 1095: //游戏外防沉迷校验通过
                AntiAddictionUIKit.EnterGame();
                DataBinder.Instance.AntiAddictionChecked = true;
                break;
        }
    }
}
