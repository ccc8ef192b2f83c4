/*
 * Renders one difficulty option. UpdateData stores the difficulty and the row prefab, adds a fixed
 * list of title/content rows, and loads a title sprite named after the difficulty number. Choosing
 * the option records the difficulty in DataBinder, resets the role choice, and switches from the
 * difficulty panel to the role panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlenia.UI;

public class DifficultyItem : MonoBehaviour
{
    public Image titleImage;
    public Transform infoList;
    private GameObject infoItemPrefab;

    private int difficulty;

    /// <summary>
    /// The prefab is stored before the switch because AddInfoItem reads it. Any value other than
    /// EASY or HARD goes to the default branch, which adds a sixth, special-event row.
    /// </summary>
    public void UpdateData(int difficulty, GameObject infoItemPrefab)
    {
        this.difficulty = difficulty;
        this.infoItemPrefab = infoItemPrefab;

        switch (difficulty)
        {
            case Constant.DIFFICULTY_EASY:
                AddInfoItem("初始资源", "多");
                AddInfoItem("小区规模", "小");
                AddInfoItem("初始方舱数量", "小型方舱x1");
                AddInfoItem("初始感染人数", "少");
                AddInfoItem("病毒特性", "传染性弱，致死率低");
                break;
            case Constant.DIFFICULTY_HARD:
                AddInfoItem("初始资源", "中");
                AddInfoItem("小区规模", "中");
                AddInfoItem("初始方舱数量", "中型方舱x1");
                AddInfoItem("初始感染人数", "中");
                AddInfoItem("病毒特性", "传染性中，致死率中");
                break;
            default:
                AddInfoItem("初始资源", "少");
                AddInfoItem("小区规模", "大");
                AddInfoItem("初始方舱数量", "大型方舱x1");
                AddInfoItem("初始感染人数", "多");
                AddInfoItem("病毒特性", "传染性强，致死率高");
                AddInfoItem("特殊事件", "病毒变异");
                break;
        }
        // For difficulty 2 this loads "Difficulty/2". If no such resource exists, Resources.Load
        // returns null.
        titleImage.sprite = Resources.Load<Sprite>("Difficulty/" + difficulty);
    }

    private void AddInfoItem(string title, string content)
    {
        GameObject infoItem = Instantiate(infoItemPrefab, infoList);
        infoItem.GetComponent<DifficultyInfoItem>().UpdateData(title, content);
    }

    /// <summary>
    /// UpdateData only appends rows, so call Clear before reusing this item for another difficulty.
    /// </summary>
    public void Clear()
    {
        for (int i = infoList.childCount - 1; i >= 0; i--)
        {
            Destroy(infoList.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Before the role panel opens, the role choice is reset to unlocked, with
    /// Constant.ROLE_ID_XIAOBAI as the selected id.
    /// </summary>
    public void HandleChooseDifficulty()
    {
        DataBinder.Instance.selectedDifficulty = difficulty;
        DataBinder.Instance.selectedRoleLocked = false;
        DataBinder.Instance.selectedRoleId = Constant.ROLE_ID_XIAOBAI;

        ChooseRolePanel.Instance.Show();
        ChooseDifficultyPanel.Instance.Hide(null);
    }
}
