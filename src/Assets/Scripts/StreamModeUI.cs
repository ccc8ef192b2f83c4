/*
 * Runs a fixed-length crowd-flow countdown. Reset arms the UI and shows it, Start begins counting
 * and applies the saved speed as Time.timeScale, and Update counts down until Finish. Finish
 * restores timeScale, hides the UI, stops residents, and hands off to stage settlement or the
 * normal-mode day flow depending on the game mode.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 人群流动模拟界面：倒计时结束后停止居民移动并结算（普通模式进入下一天，关卡模式结算关卡）
/// </summary>
public class StreamModeUI : MonoBehaviour
{
    // 人群流动模拟时长（秒）
    public const float STREAM_MODE_TIME = 20f;

    /// <summary>
    /// Awake sets this and then deactivates the object, so the UI stays hidden until Reset.
    /// </summary>
    public static StreamModeUI Instance;

    public Text timeText;
    public Text streamNumText;
    public Text speedText;

    private float leftTime;
    // Reset后等待Start开始倒计时
    private bool ready;
    /// <summary>
    /// True only between Start and Finish. It gates Update, FastFinishStage and live timeScale
    /// changes.
    /// </summary>
    private bool running;

    private void Awake()
    {
        Instance = this;
        // With no saved setting the default of 1 applies, so the first run plays at normal speed.
        DataBinder.Instance.streamModeSpeed = PlayerPrefs.GetInt(Constant.KEY_STREAM_MODE_SPEED, 1);
        gameObject.SetActive(false);
    }

    // 准备人群流动模拟
    public void Reset()
    {
        leftTime = STREAM_MODE_TIME;
        ready = true;
        running = false;
        gameObject.SetActive(true);
        UpdateView();
    }

    // 开始倒计时（Unity在首次启用时也会调用，未Reset时不做任何事）
    public void Start()
    {
        if (!ready)
        {
            return;
        }
        ready = false;
        running = true;
        Time.timeScale = DataBinder.Instance.streamModeSpeed;
    }

    private void Update()
    {
        if (!running)
        {
            return;
        }
        // Time.deltaTime is scaled by timeScale, so at speed 2 the 20 simulated seconds pass in
        // about 10 real seconds.
        leftTime -= Time.deltaTime;
        if (leftTime <= 0)
        {
            // Clamped so the final view shows 0 instead of a negative count.
            leftTime = 0;
            Finish();
            return;
        }
        UpdateView();
    }

    private void UpdateView()
    {
        // Rounds up, so 19.2 seconds left displays as 20.
        timeText.text = Mathf.CeilToInt(leftTime).ToString();
        streamNumText.text = DataBinder.Instance.gameData.streamNum.ToString();
        speedText.text = "x" + DataBinder.Instance.streamModeSpeed;
    }

    // 立即结束人群流动模拟
    public void FastFinishStage(bool finish)
    {
        // Ignoring calls while the countdown is not running keeps Finish from running twice or
        // before it starts.
        if (!finish || !running)
        {
            return;
        }
        Finish();
    }

    public void HandleSpeedButton()
    {
        int speed = DataBinder.Instance.SwitchStreamModeSpeed();
        PlayerPrefs.SetInt(Constant.KEY_STREAM_MODE_SPEED, speed);
        PlayerPrefs.Save();
        // While idle, the new speed is only stored and takes effect at the next Start.
        if (running)
        {
            Time.timeScale = speed;
        }
        UpdateView();
    }

    private void Finish()
    {
        running = false;
        // timeScale is restored before the hand-off, so whatever runs next runs at normal speed.
        Time.timeScale = 1;
        UpdateView();
        gameObject.SetActive(false);
        ResidentsPanel.Instance.Stop();
        if (DataBinder.Instance.GameMode == Constant.GAME_MODE_STAGE)
        {
            StageManager.Instance.OnStageEnd();
        }
        else
        {
            DataBinder.Instance.OperationMode = Constant.OPERATION_MODE_NORMAL;
            GameManager.Instance.OnStreamModeEnd(false);
        }
    }
}
