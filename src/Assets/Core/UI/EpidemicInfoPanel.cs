/*
 * Detailed epidemic statistics panel. Callers pass an EpidemicData as the first Show argument, and
 * AfterShow renders its absolute counts, its daily increments and three derived percentages. In
 * guide mode, clicking the blank area moves on to EpidemicDistributionPanel instead of simply
 * hiding. The distribution and hospital buttons hide this panel and show the other one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EpidemicInfoPanel : Fenlenia.UI.Panel
{
    public static EpidemicInfoPanel Instance;

    public Text totalNumText;
    public Text positiveNumText;
    public Text accumulatePositiveNumText;
    public Text asymptomaticNumText;
    public Text deadNumText;
    public Text homeQuarantineNumText;

    public Text addedPositiveNumText;
    public Text addedAsymptomaticNumText;
    public Text addedDeadNumText;
    public Text addedHealthyNumText;

    public Text infectionRateText;
    public Text asymptomaticProportionText;
    public Text deadRateText;

    public Text tipsText;

    protected override void Init()
    {
        base.Init();

        Instance = this;
    }

    protected override void AfterShow(params object[] args)
    {
        base.AfterShow(args);

        // Precondition: args[0] is an EpidemicData, as passed by the info buttons of
        // EpidemicExpressPanel and EpidemicDistributionPanel.
        var epidemicData = args[0] as EpidemicData;
        totalNumText.text = epidemicData.totalNum.ToString("N0");
        positiveNumText.text = epidemicData.positiveNum.ToString("N0");
        var accumulatePositiveNum = epidemicData.accumulatePositiveNum;
        accumulatePositiveNumText.text = accumulatePositiveNum.ToString("N0");
        var asymptomaticNum = epidemicData.foundAsymptomaticNum;
        asymptomaticNumText.text = asymptomaticNum.ToString("N0");
        deadNumText.text = epidemicData.deadNum.ToString("N0");
        // Same hyphenated "home-toQuarantine" format as the summary strip, used only when the
        // to-quarantine count is positive.
        var homeQuarantine = epidemicData.GetHomeQuarantineNum();
        var toQuarantine = epidemicData.toQuarantineNum;
        if (toQuarantine > 0)
        {
            homeQuarantineNumText.text = $"{homeQuarantine.ToString("N0")}-{toQuarantine.ToString("N0")}";
        }
        else
        {
            homeQuarantineNumText.text = homeQuarantine.ToString("N0");
        }

        addedPositiveNumText.text = epidemicData.addedPositiveNum.ToString("N0");
        addedAsymptomaticNumText.text = epidemicData.addedFoundAsymptomaticNum.ToString("N0");
        addedDeadNumText.text = epidemicData.addedDeadNum.ToString("N0");
        addedHealthyNumText.text = epidemicData.addedFoundHealthyNum.ToString("N0");

        // Active cases are current positives plus found asymptomatic; both the infection rate and
        // the asymptomatic share are based on this sum.
        var activeNum = epidemicData.positiveNum + asymptomaticNum;
        var infectionRate = activeNum * 1f / epidemicData.totalNum;
        infectionRateText.text = infectionRate.ToString("P2");

        // Guarded because activeNum can be zero; e.g. 20 asymptomatic among 50 active gives 0.4,
        // shown as 40.00 percent.
        if (activeNum > 0)
        {
            var asymptomaticProportion = asymptomaticNum * 1f / activeNum;
            asymptomaticProportionText.text = asymptomaticProportion.ToString("P2");
        }
        else
        {
            asymptomaticProportionText.text = "/";
        }

        // Death rate uses cumulative positives, not current ones, and shows "/" when there have
        // been none.
        if (accumulatePositiveNum > 0)
        {
            var deadRate = epidemicData.deadNum * 1f / accumulatePositiveNum;
            deadRateText.text = deadRate.ToString("P2");
        }
        else
        {
            deadRateText.text = "/";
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

    /// <summary>
    /// In guide mode, the blank click moves on to the distribution panel, which
    /// EpidemicDistributionPanel.HandleClickHide later closes with ContinueGuide set.
    /// </summary>
    public void HandleClickHide()
    {
        if (DataBinder.Instance.guideMode)
        {
            HandleDistributionButton();
        }
        else
        {
            Hide();
        }
    }

    public void HandleDistributionButton()
    {
        Hide();

        EpidemicDistributionPanel.Instance.Show();
    }

    public void HandleHospitalButton()
    {
        Hide();

        HospitalPanel.Instance.Show();
    }
}
