/*
 * One entry in the hospital build list. UpdateData shows a hospital config's name, icon, capacity,
 * cost and build time, and greys the build button when GameData lacks the money. HandleBuildButton
 * pays for that hospital and starts building it. Building goes through
 * GameData.buildingHospitalData, so only one hospital can be under construction at a time.
 */
using UnityEngine;
using UnityEngine.Events;

using UnityEngine.UI;

public class BuildHospitalItem : MonoBehaviour
{
    public Text titleText;
    public Image iconImage;
    public Text capacityText;
    public Text moneyText;
    public Text timeText;
    public Button buildButton;
    public Text tipsText;
    /// <summary>
    /// HandleBuildButton reads this, so UpdateData has to run before a click.
    /// </summary>
    private HospitalConfigData hospitalConfigData;

    public void UpdateData(HospitalConfigData hospitalConfigData)
    {
        this.hospitalConfigData = hospitalConfigData;
        var name = "";
        // An id outside the three known sizes leaves the title empty.
        switch(hospitalConfigData.id)
        {
            case HospitalConfigData.ID_SMALL:
                name = "<color=#2A82E4>小型方舱</color>";
                break;
            case HospitalConfigData.ID_MIDDLE:
                name = "<color=#9400D3>中型方舱</color>";
                break;
            case HospitalConfigData.ID_BIG:
                name = "<color=#FF8D1A>大型方舱</color>";
                break;
        }
        titleText.text = name;
        iconImage.sprite = Resources.Load<Sprite>("Icon/Hospital/" + hospitalConfigData.id.ToString());
        capacityText.text = hospitalConfigData.capacity.ToString() + "人";
        var money = hospitalConfigData.money;
        moneyText.text = money.ToString() + "万";
        timeText.text = hospitalConfigData.time.ToString() + "天";

        // A cost above current money shows the tip and blocks the button; an exactly equal amount
        // is enough.
        if(money > GameData.Instance.money)
        {
            tipsText.gameObject.SetActive(true);
            buildButton.interactable = false;
            UIUtils.Disable(buildButton.gameObject);
            return;
        }
        tipsText.gameObject.SetActive(false);
        buildButton.interactable = true;
        UIUtils.Enable(buildButton.gameObject);
    }

    public void HandleBuildButton()
    {
        var gameData = GameData.Instance;
        // Does nothing while another hospital is still being built.
        if(null != gameData.buildingHospitalData)
        {
            return;
        }
        var money = hospitalConfigData.money;
        // Money is checked again because it can change after the item was drawn.
        if(money > gameData.money)
        {
            return;
        }

        gameData.money -= money;
        DataBinder.Instance.Money = gameData.money;

        var hospitalData = new HospitalData();
        hospitalData.id = HospitalData.GetNextId();
        hospitalData.name = hospitalData.id.ToString() + "号方舱";
        hospitalData.capacity = hospitalConfigData.capacity;
        // Days left and total days both start at the config time, for example 5 and 5.
        hospitalData.buildLeftDays = hospitalConfigData.time;
        hospitalData.buildTotalDays = hospitalConfigData.time;

        gameData.buildingHospitalData = hospitalData;
        gameData.AddHospitalData(hospitalData);

        DataBinder.Instance.NotifyBuildHospitalStart(hospitalData);
        // The prompt appears in the Hide callback, after the panel closes.
        BuildHospitalPanel.Instance.Hide(() => 
        {
            LightPromptPanel.Instance.Show("开始建造方舱", true, true);
        });
    }
}
