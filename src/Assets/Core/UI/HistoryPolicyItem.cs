/*
 * Renders one day of the policy history: the day number as an art-font sprite looked up by its
 * decimal text, plus lockdown and acid-test markers shown when their flags are true.
 */
using UnityEngine;
using UnityEngine.UI;

public class HistoryPolicyItem : MonoBehaviour
{
    public Image dayImage;
    public GameObject lockdownImage;
    public GameObject acidTestImage;

    public void UpdateData(int day, bool lockdown, bool acidTest)
    {
        dayImage.sprite = UIUtils.GetSpriteFromSheet("ArtFonts/artfont1", day.ToString());
        lockdownImage.SetActive(lockdown);
        acidTestImage.SetActive(acidTest);
    }
}
