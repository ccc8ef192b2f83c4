/*
 * Shows the stage selection grid for the current stage mode, one page of up to 50 StageItems at a
 * time. AfterShow reads progress from StageSaveData, picks the page that holds the next playable
 * stage, and sets the mode-specific header, speed badge and tips button. OnPageChanged then reuses
 * or creates items for that page's stage ids and works out each item's locked and played flags.
 * The prev and next buttons only change showPage and redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlenia.UI;

public class ChooseStagePanel : Panel
{
    const int stagePerPage = 50; // 每页关卡数

    public static ChooseStagePanel Instance = null;

    public Image tilteImage;
    public GameObject speedBgImage;
    public Text speedText;
    public GameObject tipsButton;
    public GameObject stageItemPrefab;
    public Transform stageItemList;
    public GameObject prevButton;
    public GameObject nextButton;

    /// <summary>
    /// Zero-based page index. Page p shows stage ids starting at p * 50 + 1.
    /// </summary>
    private int showPage; // 显示第几页
    private int currentStageId;
    /// <summary>
    /// Kept separate because in the other modes a stage also needs the same stage id to be cleared
    /// in normal mode.
    /// </summary>
    private int currentNormalStageId; // 普通模式下的进度

    protected override void Init()
    {
        base.Init();
        Instance = this;
    }
    protected override void Clear()
    {
        base.Clear();
        for (int i = stageItemList.childCount - 1; i >= 0; i--)
        {
            Destroy(stageItemList.GetChild(i).gameObject);
        }
    }
    protected override void AfterShow(params object[] args)
    {
        base.AfterShow(args);
        StageSaveData stageSave = StageSaveData.Instance;
        int stageMode = DataBinder.Instance.stageMode;
        if (stageMode == Constant.STAGE_MODE_SPEED)
        {
            speedBgImage.SetActive(true);
            speedText.text = stageSave.GetSpeed().ToString();
        }
        else
        {
            speedBgImage.SetActive(false);
        }
        // Tips exist only for the non-normal modes, which matches HandleTipsButton returning early
        // for any mode without a tips case.
        tipsButton.SetActive(stageMode != Constant.STAGE_MODE_NORMAL);
        tilteImage.sprite = Resources.Load<Sprite>("Stage/Title/" + stageMode);
        // Resets the operation mode to normal whenever the stage list is shown.
        DataBinder.Instance.OperationMode = Constant.OPERATION_MODE_NORMAL;
        currentStageId = stageSave.GetCurrentStageId(stageMode);
        currentNormalStageId = stageSave.GetCurrentStageId(Constant.STAGE_MODE_NORMAL);
        // 定位到玩家可选进度的关卡页
        int stageId = currentStageId + 1;
        stageId = Mathf.Min(stageId, Constant.MAX_STAGE_ID);
        // With stageId 51, 51 / 51 gives page 1, which starts at stage 51. With stageId 50, the
        // result is page 0, which covers stages 1 to 50.
        showPage = stageId / (stagePerPage + 1);
        OnPageChanged();
        //  强制加载stageId所涉及的文件
        StageConfigs.Instance.GetStageConfigData(stageId);
    }
    public void HandlePrevButton()
    {
        showPage--;
        OnPageChanged();
    }
    public void HandleNextButton()
    {
        showPage++;
        OnPageChanged();
    }
    public void HandleReturnButton()
    {
        Hide();
        MainMenu.Instance.Show();
    }
    public void HandleTipsButton()
    {
        int stageMode = DataBinder.Instance.stageMode;
        string tipsString;
        // Only the reverse and speed modes have tip text. Any other mode returns without opening
        // TipsPanel.
        switch (stageMode)
        {
            case Constant.STAGE_MODE_REVERSE:
                tipsString = "1、设置障碍物使不同颜色小球的接触次数达到目标值\n2、通关普通模式后解锁对应的关卡";
                break;
            case Constant.STAGE_MODE_SPEED:
                int speed = StageSaveData.Instance.GetSpeed();
                tipsString = string.Format("1、小球速度为普通关卡的指定倍数\n2、通关普通模式后解锁对应的关卡\n3、通关当前倍速下所有关卡后倍速升级，最大可升至{1}倍速", speed, Constant.SPEED_STAGE_MAX_SPEED);
                break;
            default:
                return;
        }
        // The tip panel opens at the current mouse position.
        TipsPanel.Instance.Show(Input.mousePosition, tipsString);
    }
    
    // 此函数调用时机：翻页、初始化
    private void OnPageChanged()
    {
        int stageId = showPage * stagePerPage + 1;
        for (int i = 0; i < stagePerPage; i++)
        {
            int thisStageId = stageId + i;
            if (thisStageId > Constant.MAX_STAGE_ID)
            {
                // Once an id passes MAX_STAGE_ID at index i, the children from i onward are left
                // over from a fuller page and are destroyed. A short last page therefore shows no
                // extra items.
                for (int j = stageItemList.childCount - 1; j >= i; j--)
                {
                    Destroy(stageItemList.GetChild(j).gameObject);
                }
                break;
            }
            bool locked;
            if (DataBinder.Instance.stageMode == Constant.STAGE_MODE_NORMAL)
            {
                // In normal mode, every stage up to the one after the current progress is open.
                locked = thisStageId > currentStageId + 1;
            } else
            {
                // Other modes also require the stage to be cleared in normal mode. Take
                // currentStageId 10 and currentNormalStageId 5: stage 6 is locked even though it
                // is at most 11.
                locked = thisStageId > currentStageId + 1 || thisStageId > currentNormalStageId;
            }
            
            bool played = thisStageId <= currentStageId;
            GameObject gameObj;
            // Existing children are reused by position and only missing ones are instantiated, so
            // paging does not rebuild the whole list.
            if (i < stageItemList.childCount)
            {
                gameObj = stageItemList.GetChild(i).gameObject;
            } else
            {
                gameObj = Instantiate(stageItemPrefab, stageItemList);
            }
            StageItem stageItem = gameObj.GetComponent<StageItem>();
            stageItem.UpdateData(thisStageId, locked, played);
        }
        prevButton.SetActive(showPage > 0);
        // Uses the same divisor as the page chosen in AfterShow, so the next button is hidden on
        // the page that formula gives for the highest stage id.
        int maxPage = Constant.MAX_STAGE_ID / (stagePerPage + 1);
        nextButton.SetActive(showPage < maxPage);
    }
}
