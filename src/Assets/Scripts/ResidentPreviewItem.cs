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
        int thirdColorIndex = (communityId - 1) % Constant.COMMUNITY_COLORS.Length + 1;
        if (rType == 2)
        {
            iconImage.sprite = Resources.Load<Sprite>("icon/rs" + thirdColorIndex);
        }
        else
        {
            iconImage.sprite = Resources.Load<Sprite>("icon/r" + thirdColorIndex);
        }
        iconImage.SetNativeSize();

        flashImage.SetActive(rType == 1);
        numText.text = num.ToString();
    }
}
