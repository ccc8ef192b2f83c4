/*
 * Fills one row of the per-community epidemic list from a CommunityData: each count is written
 * with thousands separators, the daily increments get a fixed text prefix, and an icon shows the
 * community's lock state. The owning panel calls UpdateData once for each new row and calls Clear
 * before destroying the row, so the endless fade tween started here stops along with its image.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EpidemicDistributionItem : MonoBehaviour
{
    public Text nameText;
    public Text positiveNumText;
    public Text addedPositiveNumText;
    public Text asymptomaticNumText;
    public Text addedAsymptomaticNumText;
    public Text deadNumText;
    public Text addedDeadNumText;
    public Text healthyNumText;
    public Text addedHealthyNumText;
    public Text homeQuarantinedNumText;
    public Image lockStateImage;

    private CommunityData communityData;

    public void UpdateData(CommunityData communityData)
    {
        this.communityData = communityData;
        nameText.text = communityData.cname;
        positiveNumText.text = communityData.positiveNum.ToString("N0");
        addedPositiveNumText.text = "昨日+" + communityData.addedPositiveNum.ToString("N0");
        asymptomaticNumText.text = communityData.foundAsymptomaticNum.ToString("N0");
        addedAsymptomaticNumText.text = "昨日+" + communityData.addedFoundAsymptomaticNum.ToString("N0");
        deadNumText.text = communityData.deadNum.ToString("N0");
        addedDeadNumText.text = "昨日+" + communityData.addedDeadNum.ToString("N0");
        healthyNumText.text = communityData.accumulateFoundRecoverNum.ToString("N0");
        addedHealthyNumText.text = "昨日+" + communityData.addedFoundRecoverNum.ToString("N0");
        // When the to-quarantine count is positive, the cell shows both numbers joined by a
        // hyphen, e.g. 1200 and 35 give "1,200-35"; otherwise it shows only the home quarantine
        // count.
        var homeQuarantine = communityData.GetHomeQuarantineNum();
        var toQuarantine = communityData.GetToQuarantineNum();
        if (toQuarantine > 0)
        {
            homeQuarantinedNumText.text = $"{homeQuarantine.ToString("N0")}-{toQuarantine.ToString("N0")}";
        }
        else
        {
            homeQuarantinedNumText.text = homeQuarantine.ToString("N0");
        }
        // The transitional states LOCKING and UNLOCKING show their icon with an endless linear
        // yoyo fade to transparent and back every 0.8 s, LOCKED shows a steady lock, and any other
        // state hides the icon.
        switch (communityData.lockState)
        {
            case CommunityData.LockState.LOCKING:
                lockStateImage.sprite = Resources.Load<Sprite>("Icon/lock");
                lockStateImage.gameObject.SetActive(true);
                lockStateImage.DOFade(0, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
                break;
            case CommunityData.LockState.LOCKED:
                lockStateImage.sprite = Resources.Load<Sprite>("Icon/lock");
                lockStateImage.gameObject.SetActive(true);
                break;
            case CommunityData.LockState.UNLOCKING:
                lockStateImage.sprite = Resources.Load<Sprite>("Icon/unlock");
                lockStateImage.gameObject.SetActive(true);
                lockStateImage.DOFade(0, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
                break;
            default:
                lockStateImage.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Kills every tween on the lock image, so the infinite fade loop from UpdateData does not keep
    /// running on an image that is about to be destroyed.
    /// </summary>
    public void Clear()
    {
        lockStateImage.DOKill();
    }
}
