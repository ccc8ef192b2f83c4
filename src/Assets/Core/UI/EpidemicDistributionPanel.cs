/*
 * Modal list of every community's epidemic figures. AfterShow creates one EpidemicDistributionItem
 * per entry of GameData.Instance.communityDatas, and Clear tears those rows down again and scrolls
 * back to the top. The hint text and the hide handler depend on guide mode; in guide mode, hiding
 * also sets DataBinder's ContinueGuide.
 */
using UnityEngine;
using UnityEngine.UI;

public class EpidemicDistributionPanel : Fenlenia.UI.Panel
{
    public static EpidemicDistributionPanel Instance;

    public GameObject distributionItemPrefab;
    public Transform distributionItemList;
    public ScrollRect distributionScrollRect;
    public Text tipsText;

    protected override void Init()
    {
        base.Init();

        Instance = this;
    }

    protected override void Clear()
    {
        base.Clear();

        // Each row's own Clear runs before its object is destroyed, so its looping lock-icon fade
        // is killed first.
        for (var i = distributionItemList.childCount - 1; i >= 0; i--)
        {
            var itemTransform = distributionItemList.GetChild(i);
            itemTransform.GetComponent<EpidemicDistributionItem>().Clear();
            Destroy(itemTransform.gameObject);
        }
        // A value of 1 is the top of a vertical ScrollRect, so the next opening starts at the
        // first community.
        distributionScrollRect.verticalNormalizedPosition = 1;
    }

    protected override void AfterShow(params object[] args)
    {
        base.AfterShow(args);

        var communityDatas = GameData.Instance.communityDatas;
        // A null or empty list leaves the panel with no rows, but the tip text below is still set.
        if (communityDatas != null && communityDatas.Count > 0)
        {
            foreach (var communityData in communityDatas)
            {
                var itemObj = Instantiate(distributionItemPrefab, distributionItemList);
                var item = itemObj.GetComponent<EpidemicDistributionItem>();
                item.UpdateData(communityData);
            }
        }

        if (DataBinder.Instance.guideMode)
        {
            tipsText.text = Constant.TEXT_CLICK_BLANK_CONTINUE;
        }
        else
        {
            tipsText.text = Constant.TEXT_CLICK_BLANK_HIDE;
        }
    }

    public void HandleClickHide()
    {
        if (DataBinder.Instance.guideMode)
        {
            Hide();
            DataBinder.Instance.ContinueGuide = true;
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// Swaps this panel for the overall EpidemicInfoPanel and passes the current EpidemicData as
    /// its single show argument.
    /// </summary>
    public void HandleInfoButton()
    {
        Hide();
        EpidemicInfoPanel.Instance.Show(GameData.Instance.epidemicData);
    }
}
