/*
 * Main menu screen that starts the login flow and shows or hides its buttons from the login and
 * anti-addiction flags held in DataBinder. Awake initialises LoginManager, greys out buttons that
 * cannot be used yet, hides the whole set, and subscribes OnButtonStateChanged to both flag
 * events. Start then logs in, either at once or after the privacy policy panel. The stage buttons
 * set DataBinder.stageMode before opening ChooseStagePanel. Each navigation button hides this
 * menu, and Show later restores it with a refreshed view. App pause and quit are forwarded to
 * LoginManager.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using TapTap.Bootstrap;
using Plugins.AntiAddictionUIKit;
using TapTap.Common;

public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; other panels call MainMenu.Instance.Show to return here.
    /// </summary>
    public static MainMenu Instance;

    public Button continueButton;
    public Button restartButton;
    public Button stageButton;
    public Button reverseStageButton;
    public Button speedStageButton;
    public Button loginButton;
    public Image loginButtonImage;
    public Button logoutButton;

    public Button antiAddictionButton;

    void Awake()
    {
        Instance = this;

        LoginManager.Instance.Init();

        UpdateView();

        // Everything starts hidden; the login-dependent buttons appear only when
        // OnButtonStateChanged runs after a flag event.
        continueButton.gameObject.SetActive(false);
        restartButton.gameObject.SetActive(false);
        stageButton.gameObject.SetActive(false);
        reverseStageButton.gameObject.SetActive(false);
        speedStageButton.gameObject.SetActive(false);
        loginButton.gameObject.SetActive(false);
        logoutButton.gameObject.SetActive(false);
        antiAddictionButton.gameObject.SetActive(false);

        DataBinder.Instance.OnLogin += OnButtonStateChanged;
        DataBinder.Instance.OnAntiAddictionChecked += OnButtonStateChanged;
    }

    void OnDestroy()
    {
        // Removes the same handlers so DataBinder does not keep calling a destroyed menu.
        DataBinder.Instance.OnLogin -= OnButtonStateChanged;
        DataBinder.Instance.OnAntiAddictionChecked -= OnButtonStateChanged;
    }

    void OnApplicationQuit()
    {
        Debug.Log("application quit");
        LoginManager.Instance.OnQuit();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("application pause: " + pauseStatus.ToString());
        LoginManager.Instance.OnPause(pauseStatus);
    }

    void Start()
    {
        // A stored value above 0 means the privacy policy was already accepted; otherwise the
        // policy panel opens after a 1 second delay and logs in through its Login callback.
        if (PlayerPrefs.GetInt(Constant.KEY_AGREE_USER_PRIVACY, 0) > 0)
        {
            Login();
        }
        else
        {
            DOVirtual.DelayedCall(1, () => UserPolicyPanel.Instance.Show(Login));
        }
    }

    private void Login()
    {
        // Clears the flag before logging in; on non-TapTap platforms LoginManager.Login sets it
        // straight back to true.
        DataBinder.Instance.Login = false;
        LoginManager.Instance.Login();
    }

    public void HandleContinueButton()
    {
        if (GameManager.Instance.ContinueGame())
        {
            gameObject.SetActive(false);
        }
        else
        {
            LightPromptPanel.Instance.Show("进度不存在", true);
        }
    }

    public void HandleRestartButton()
    {
        ChooseDifficultyPanel.Instance.Show();
        gameObject.SetActive(false);
    }

    public void HandleStageButton()
    {
        DataBinder.Instance.stageMode = Constant.STAGE_MODE_NORMAL;
        ChooseStagePanel.Instance.Show();
        gameObject.SetActive(false);
    }

    public void HandleReverseStageButton()
    {
        DataBinder.Instance.stageMode = Constant.STAGE_MODE_REVERSE;
        ChooseStagePanel.Instance.Show();
        gameObject.SetActive(false);
    }

    public void HandleSpeedStageButton()
    {
        // Checked again here because UpdateView only greys this button and leaves it clickable.
        if (StageSaveData.Instance.GetCurrentStageId(Constant.STAGE_MODE_NORMAL) < Constant.SPEED_STAGE_UNLOCK_STAGE_ID)
        {
            LightPromptPanel.Instance.Show("通过普通关卡第10关后解锁", true);
            return;
        }
        DataBinder.Instance.stageMode = Constant.STAGE_MODE_SPEED;
        ChooseStagePanel.Instance.Show();
        gameObject.SetActive(false);
    }

    public void HandleLoginButton()
    {
        LoginManager.Instance.Login();
    }

    public void HandleLogoutButton()
    {
        LoginManager.Instance.Logout();
    }

    public void HandleAntiAddictionButton()
    {
        LoginManager.Instance.AntiAddictionCheck();
    }

    public void Show()
    {
        UpdateView();
        gameObject.SetActive(true);
    }

    private void UpdateView()
    {
        // UIUtils.Disable only swaps materials, so interactable is set as well to block clicks on
        // continue.
        if (GameManager.Instance.HasSavedGameData())
        {
            continueButton.interactable = true;
            UIUtils.Enable(continueButton.gameObject);
        }
        else
        {
            continueButton.interactable = false;
            UIUtils.Disable(continueButton.gameObject);
        }

        if (StageSaveData.Instance.GetCurrentStageId(Constant.STAGE_MODE_NORMAL) < Constant.SPEED_STAGE_UNLOCK_STAGE_ID)
        {
            UIUtils.Disable(speedStageButton.gameObject);
        }
        else
        {
            UIUtils.Enable(speedStageButton.gameObject);
        }
    }

    /// <summary>
    /// The argument is ignored; both flags are read fresh, so either event gives the same layout.
    /// For example, logged in but not yet checked shows the anti-addiction button and hides the
    /// stage and speed stage buttons.
    /// </summary>
    private void OnButtonStateChanged(bool value)
    {
        var loginStatus = DataBinder.Instance.Login;
        loginButton.gameObject.SetActive(!loginStatus);
        // With no platform there is nothing to log out of, so the logout button stays hidden.
        if (Constant.pf == Constant.PF_NONE)
        {
            logoutButton.gameObject.SetActive(false);
        }
        else
        {
            logoutButton.gameObject.SetActive(loginStatus);
        }

        if (loginStatus)
        {
            var antiAddictionCheckStatus = DataBinder.Instance.AntiAddictionChecked;
            antiAddictionButton.gameObject.SetActive(!antiAddictionCheckStatus);
            stageButton.gameObject.SetActive(antiAddictionCheckStatus);
            speedStageButton.gameObject.SetActive(antiAddictionCheckStatus);
        }
        else
        {
            antiAddictionButton.gameObject.SetActive(false);
            stageButton.gameObject.SetActive(false);
            speedStageButton.gameObject.SetActive(false);
        }
    }


}
