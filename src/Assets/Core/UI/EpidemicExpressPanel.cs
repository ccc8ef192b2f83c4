/*
 * Always-visible summary strip for the whole epidemic. It subscribes to DataBinder in Awake and
 * unsubscribes in OnDestroy. On an epidemic data change it redraws all counts and rates; on a
 * to-quarantine change it redraws only the quarantine cell. The info button opens
 * EpidemicInfoPanel with the current data.
 */
using UnityEngine;
using UnityEngine.UI;

public class EpidemicExpressPanel : MonoBehaviour
{
    public static EpidemicExpressPanel Instance;

    public Text positiveNumText;
    public Text homeQuarantinedNumText;
    public Text asymptomaticNumText;
    public Text infectionRateText;
    public Text deadRateText;

    private void Awake()
    {
        Instance = this;

        DataBinder.Instance.OnEpidemicDataChanged += OnEpidemicDataChanged;
        DataBinder.Instance.OnToQuarantineChanged += OnToQuarantinedChanged;
    }

    private void OnDestroy()
    {
        DataBinder.Instance.OnEpidemicDataChanged -= OnEpidemicDataChanged;
        DataBinder.Instance.OnToQuarantineChanged -= OnToQuarantinedChanged;
    }

    /// <summary>
    /// Full refresh; it reuses OnToQuarantinedChanged for the quarantine cell, so both events
    /// format that cell the same way.
    /// </summary>
    private void OnEpidemicDataChanged(EpidemicData epidemicData)
    {
        var positiveNum = epidemicData.positiveNum;
        positiveNumText.text = positiveNum.ToString("N0");
        var asymptomaticNum = epidemicData.foundAsymptomaticNum;
        asymptomaticNumText.text = asymptomaticNum.ToString("N0");
        OnToQuarantinedChanged(epidemicData);

        // Infection rate is active cases over the population, with 1f forcing float division; e.g.
        // 30 positive plus 20 asymptomatic out of 10,000 gives 0.005, which P2 shows as 0.50
        // percent.
        var infectionRate = (positiveNum + asymptomaticNum) * 1f / epidemicData.totalNum;
        infectionRateText.text = infectionRate.ToString("P2");
        var accumulatePositiveNum = epidemicData.accumulatePositiveNum;
        // Death rate divides by the cumulative positive count; before any positives it shows "/"
        // instead of dividing by zero.
        if (accumulatePositiveNum > 0)
        {
            var deadRate = epidemicData.deadNum * 1f / accumulatePositiveNum;
            deadRateText.text = deadRate.ToString("P2");
        }
        else
        {
            deadRateText.text = "/";
        }
    }

    /// <summary>
    /// Shows home and to-quarantine counts joined by a hyphen while the to-quarantine count is
    /// positive, and the home count alone otherwise.
    /// </summary>
    private void OnToQuarantinedChanged(EpidemicData epidemicData)
    {
        var homeQuarantine = epidemicData.GetHomeQuarantineNum();
        var toQuarantine = epidemicData.toQuarantineNum;
        if (toQuarantine > 0)
        {
            homeQuarantinedNumText.text = $"{homeQuarantine.ToString("N0")}-{toQuarantine.ToString("N0")}";
        }
        else
        {
            homeQuarantinedNumText.text = homeQuarantine.ToString("N0");
        }
    }

    public void HandleInfoButton()
    {
        EpidemicInfoPanel.Instance.Show(GameData.Instance.epidemicData);
    }
}
