/*
 * Fills one hospital row with its name, patient counts and capacity, plus a state cell chosen in
 * this order: under construction with days left, idle, full, or in use with an occupancy
 * percentage.
 */
using UnityEngine;
using UnityEngine.UI;

public class HospitalInfoItem : MonoBehaviour
{
    public Text nameText;
    public Text positiveNumText;
    public Text asymptomaticNumText;
    public Text capacityText;
    public Text stateText;

    public void UpdateData(HospitalData hospitalData)
    {
        nameText.text = hospitalData.name;
        positiveNumText.text = hospitalData.positiveNum.ToString("N0");
        asymptomaticNumText.text = hospitalData.asymptomaticNum.ToString("N0");
        var capacity = hospitalData.capacity;
        capacityText.text = capacity.ToString("N0");

        // Construction takes precedence over occupancy, and the method returns before usage is
        // computed.
        if (hospitalData.buildLeftDays > 0)
        {
            stateText.text = $"建造中\n（剩余{hospitalData.buildLeftDays}天）";
            return;
        }

        var usingNum = hospitalData.positiveNum + hospitalData.asymptomaticNum;
        if (usingNum <= 0)
        {
            stateText.text = "空闲";
        }
        else if (usingNum >= capacity)
        {
            stateText.text = "<color=red>满</color>";
        }
        else
        {
            // E.g. 30 patients with a capacity of 120 give 0.25, which P1 shows as 25.0 percent;
            // capacity is positive here because 0 < usingNum < capacity.
            var value = usingNum * 1f / capacity;
            stateText.text = $"使用中\n（{value.ToString("P1")}）";
        }
    }
}
