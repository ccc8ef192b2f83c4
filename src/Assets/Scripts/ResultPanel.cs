/*
 * Runs a two-stage ending screen. AfterShow reads the ending type from args[0], loads the title
 * sprite and fades in that ending's condition rows one by one, each 0.8 s fade starting the next,
 * then shows the continue tip. HandleClickContinue acts only at step ends: after the conditions it
 * hides the list and fills and fades in statistics from GameData; after the statistics it hides
 * the panel and shows the main menu. Clicks during fades do nothing because step is then a start
 * value. Clear kills tweens and destroys rows so a later show starts fresh.
 */
using UnityEngine;
using Fenlenia.UI;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class ResultPanel : Panel
{
    public static ResultPanel Instance;

    public Image titleImage;
    public Transform conditionList;
    public GameObject conditionItemPrefab;

    public CanvasGroup statPanels;

    public Text totalNumText;
    public Text positiveNumText;
    public Text accumulatePositiveNumText;
    public Text foundAsymptomaticNumText;
    public Text asymptomaticNumText;
    public Text deadNumText;
    public Text foundInfectionRateText;
    public Text infectionRateText;
    public Text foundAsymptomaticProportionText;
    public Text asymptomaticProportionText;
    public Text deadRateText;
    public Text maxInfectionRateText;

    public Text tipsText;

    public ArtFont daysArtFont;
    public Image difficultyImage;

    private STEP step = STEP.init;

    /// <summary>
    /// Steps advance init, condition_start, condition_end, stat_start, stat_end; only the two end
    /// steps accept a continue click.
    /// </summary>
    enum STEP
    {
        init,
        condition_start,
        condition_end,
        stat_start,
        stat_end,
    }

    protected override void Init()
    {
        base.Init();
        Instance = this;

        statPanels.gameObject.SetActive(false);

        // Configured once in Init; Clear only empties the art font's content.
        this.daysArtFont.resPath = "ArtFonts/artfont1";
        this.daysArtFont.spriteSheet = true;
    }

    protected override void Clear()
    {
        base.Clear();

        // 清除結局條件
        for (int i = conditionList.childCount - 1; i >= 0; i--)
        {
            Transform conditionItem = conditionList.GetChild(i);
            conditionItem.GetComponent<CanvasGroup>().DOKill();
            Destroy(conditionItem.gameObject);
        }

        this.statPanels.DOKill();
        this.statPanels.gameObject.SetActive(false);

        this.daysArtFont.Clear();

        this.difficultyImage.gameObject.SetActive(false);
    }

    protected override void AfterShow(params object[] args)
    {
        base.AfterShow(args);

        this.step = STEP.init;

        // args[0] must be a boxed int; an ending type with no case leaves the list empty, so the
        // conditions end at once.
        int endingType = (int)args[0];

        // 顯示標題圖片
        titleImage.sprite = Resources.Load<Sprite>("Result/" + endingType);

        List<string> conditionContents = new List<string>();
        switch (endingType)
        {
            case Constant.RESULT_PERFECT_VICTORY:
                conditionContents.Add("现有确诊 0");
                conditionContents.Add("无症状感染者（真实） 0");
                conditionContents.Add("累计死亡 0");
                break;
            case Constant.RESULT_VICTORY:
                conditionContents.Add("现有确诊 0");
                conditionContents.Add("无症状感染者（真实） 0");
                conditionContents.Add("累计死亡 <50%");
                break;
            case Constant.RESULT_BITTER_VICTORY:
                conditionContents.Add("现有确诊 0");
                conditionContents.Add("无症状感染者（真实） 0");
                conditionContents.Add("累计死亡 >=50%");
                break;
            case Constant.RESULT_HERD_IMMUNITY:
                conditionContents.Add("天数 >=180");
                conditionContents.Add("感染率（真实） >=90%");
                conditionContents.Add("无症状比例（真实） >=90%");
                break;
            case Constant.RESULT_LOSE:
                conditionContents.Add("天数 <90");
                conditionContents.Add("感染率（真实） >50%");
                break;
        }

        this.tipsText.gameObject.SetActive(false);
        this.step = STEP.condition_start;

        // 顯示結局條件
        conditionList.gameObject.SetActive(true);
        StartShowCondition(conditionContents, 0);
    }

    private void StartShowCondition(List<string> conditionContents, int index)
    {
        // Ends the chain when all rows are shown or no list is given, enabling the continue click.
        if (conditionContents == null || index >= conditionContents.Count)
        {
            this.step = STEP.condition_end;
            this.tipsText.gameObject.SetActive(true);
            return;
        }

        GameObject conditionItemObj = Instantiate(conditionItemPrefab, conditionList);
        conditionItemObj.GetComponent<ResultConditionItem>().UpdateData(index, conditionContents[index]);

        CanvasGroup canvasGroup = conditionItemObj.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        // Each row's fade completion starts the next, so three conditions take about 2.4 s before
        // the tip appears.
        canvasGroup.DOFade(1, 0.8f).OnComplete(() =>
        {
            StartShowCondition(conditionContents, index + 1);
        });
    }

    private void ShowStatPanels()
    {
        this.tipsText.gameObject.SetActive(false);
        this.step = STEP.stat_start;

        GameData gameData = GameData.Instance;
        EpidemicData epidemicData = gameData.epidemicData;

        totalNumText.text = epidemicData.totalNum.ToString("N0");
        positiveNumText.text = epidemicData.positiveNum.ToString("N0");
        int accumulatePositiveNum = epidemicData.accumulatePositiveNum;
        accumulatePositiveNumText.text = accumulatePositiveNum.ToString("N0");
        foundAsymptomaticNumText.text = epidemicData.foundAsymptomaticNum.ToString("N0");
        asymptomaticNumText.text = epidemicData.asymptomaticNum.ToString("N0");
        deadNumText.text = epidemicData.deadNum.ToString("N0");

        {
            // foundInfectionRateText
            int totalFoundNum = epidemicData.positiveNum + epidemicData.foundAsymptomaticNum;
            // Found infection rate is (positive + found asymptomatic) / total; 30 and 10 out of
            // 1000 gives 0.04, shown by P2 as about 4.00%.
            float ratio = totalFoundNum * 1f / epidemicData.totalNum;
            foundInfectionRateText.text = ratio.ToString("P2"); // 百分比，保留2位小數
        }
        {
            // foundAsymptomaticProportionText
            int totalFoundNum = epidemicData.positiveNum + epidemicData.foundAsymptomaticNum;
            // Shows "/" when nothing was found, avoiding division by zero.
            if (totalFoundNum > 0)
            {
                float ratio = epidemicData.foundAsymptomaticNum * 1f / totalFoundNum;
                foundAsymptomaticProportionText.text = ratio.ToString("P2"); // 百分比，保留2位小數
            }
            else
            {
                foundAsymptomaticProportionText.text = "/";
            }
        }

        {
            // infectionRateText
            int totalNotDeadNum = epidemicData.positiveNum + epidemicData.asymptomaticNum;
            // The true rate uses the actual asymptomatic count instead of only the found ones.
            float ratio = totalNotDeadNum * 1f / epidemicData.totalNum;
            infectionRateText.text = ratio.ToString("P2"); // 百分比，保留2位小數
        }
        {
            // asymptomaticProportionText
            int totalNotDeadNum = epidemicData.positiveNum + epidemicData.asymptomaticNum;
            if (totalNotDeadNum > 0)
            {
                float ratio = epidemicData.asymptomaticNum * 1f / totalNotDeadNum;
                asymptomaticProportionText.text = ratio.ToString("P2"); // 百分比，保留2位小數
            }
            else
            {
                asymptomaticProportionText.text = "/";
            }
        }

        if (accumulatePositiveNum > 0)
        {
            // Death rate is measured against accumulated positives, not the current count; "/"
            // when there were none.
            float ratio = epidemicData.deadNum * 1f / epidemicData.accumulatePositiveNum;
            deadRateText.text = ratio.ToString("P2"); // 百分比，保留2位小數
        }
        else
        {
            deadRateText.text = "/";
        }

        maxInfectionRateText.text = epidemicData.maxInfetionRate.ToString("P2"); // 百分比，保留2位小數

        statPanels.gameObject.SetActive(true);
        statPanels.alpha = 0;
        statPanels.DOFade(1, 1).OnComplete(() =>
        {
            this.step = STEP.stat_end;
            this.tipsText.gameObject.SetActive(true);
        });

        // The displayed day is gameData.day plus one.
        daysArtFont.SetValue("lj" + (gameData.day + 1).ToString() + "t");

        this.difficultyImage.sprite = Resources.Load<Sprite>("Difficulty/" + gameData.difficulty);
        this.difficultyImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clicks in any step other than the two end steps are ignored.
    /// </summary>
    public void HandleClickContinue()
    {
        switch (step)
        {
            case STEP.condition_end:
                conditionList.gameObject.SetActive(false);
                this.ShowStatPanels();
                break;
            case STEP.stat_end:
                // 退出结局界面
                Hide();
                MainMenu.Instance.Show();
                break;
        }
    }
}
