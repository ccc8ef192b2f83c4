/*
 * Shows one resident preview entry: it picks an icon sprite from the community's color slot and
 * the resident type, shows a flash marker only for the flash type, and displays the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResidentPreviewItem : MonoBehaviour
{
    public Image iconImage;
    public GameObject flashImage;
    public Text numText;

    /// <summary>
    /// rType {0:nml,1:rmp,2:mcr}
    /// </summary>
    public void UpdateData(int communityId, int rType, int num)
    {
        // Wraps community ids onto the color table, 1-based: if the table held 4 colors, community
        // 5 would give (4 % 4) + 1 = 1.
        int colorIndex = (communityId - 1) % Constant.COMMUNITY_COLORS.Length + 1;
        if (rType == Constant.R_TYPE_MICRO)
        {
            iconImage.sprite = Resources.Load<Sprite>("icon/rs" + colorIndex);
        }
        else
        {
            iconImage.sprite = Resources.Load<Sprite>("icon/r" + colorIndex);
        }
        iconImage.SetNativeSize();

        flashImage.SetActive(rType == Constant.R_TYPE_FLASH);
        numText.text = num.ToString();
    }
}
