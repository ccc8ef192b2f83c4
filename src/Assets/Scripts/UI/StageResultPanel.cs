/*
 * Shows a stage result from a result code and a first-clear flag, and routes the retry, next-stage
 * and return buttons to the stage manager. Show passes both values through the base panel's args,
 * and AfterShow reads them back by position.
 */
using Fenlenia.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 关卡结算界面：成功/失败、接触次数（反向模式显示目标值）、首次通关标记
/// </summary>
public class StageResultPanel : Panel
{
    public static StageResultPanel Instance;

    public Text titleText;
    public Text streamNumText;
    public Text targetNumText;
    public GameObject firstImage;
    public GameObject nextButton;

    /// <summary>
    /// Kept from the last AfterShow so that HandleNextButton can refuse to advance after a failure.
    /// </summary>
    private int result;

    protected override void Init()
    {
        base.Init();

        Instance = this;
    }

    public void Show(int result, bool first)
    {
        base.Show(result, first);
    }

    protected override void AfterShow(params object[] args)
    {
        base.AfterShow(args);

        // The args order must match Show: the result code first, then the first-clear flag.
        result = (int)args[0];
        bool first = (bool)args[1];
        StageData stageData = StageData.Instance;
        bool success = result == Constant.STAGE_RESULT_SUCCESS;

        titleText.text = success ? "挑战成功" : "挑战失败";
        streamNumText.text = "接触次数：" + stageData.streamNum;
        bool reverse = DataBinder.Instance.stageMode == Constant.STAGE_MODE_REVERSE;
        targetNumText.gameObject.SetActive(reverse);
        targetNumText.text = "目标：" + stageData.targetNum;
        firstImage.SetActive(first);
        // 与关卡列表一致：非普通模式下的关卡不超过普通模式进度
        bool nextLocked = DataBinder.Instance.stageMode != Constant.STAGE_MODE_NORMAL && stageData.id + 1 > StageSaveData.Instance.GetCurrentStageId(Constant.STAGE_MODE_NORMAL);
        // Example: in a non-normal mode on stage 5, with normal-mode progress at stage 5, the
        // check 6 > 5 locks the next stage, so the button stays hidden even after a success.
        nextButton.SetActive(success && stageData.id < Constant.MAX_STAGE_ID && !nextLocked);
    }

    public void HandleRetryButton()
    {
        Hide();
        StageManager.Instance.RestartStage();
    }

    public void HandleNextButton()
    {
        // This check holds even if the handler is invoked while the button is hidden.
        if (result != Constant.STAGE_RESULT_SUCCESS)
        {
            return;
        }
        Hide();
        StageManager.Instance.StartStage(StageData.Instance.id + 1);
    }

    public void HandleReturnButton()
    {
        Hide();
        StageManager.Instance.RestartStage();
        // The stage is restarted before the stage list opens.
        ChooseStagePanel.Instance.Show();
    }
}
