/*
 * Difficulty picker: each show adds one DifficultyItem each for easy, hard and devil, in that
 * order. Clear tears them down, and the return button hides the panel and brings the main menu
 * back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChooseDifficultyPanel : Fenlenia.UI.Panel
{
    public static ChooseDifficultyPanel Instance;
    public GameObject difficultyItemPrefab;
    public GameObject difficultyInfoItemPrefab;
    public Transform difficultyItemList;

    protected override void Init()
    {
        base.Init();
        Instance = this;
    }

    protected override void Clear()
    {
        base.Clear();
        for (int i = difficultyItemList.childCount - 1; i >= 0; i--)
        {
            var child = difficultyItemList.GetChild(i);
            // Each item's own Clear runs before its GameObject is destroyed.
            child.GetComponent<DifficultyItem>().Clear();
            Destroy(child.gameObject);
        }
    }

    protected override void AfterShow(params object[] args)
    {
        base.AfterShow(args);
        AddDifficultyItem(Constant.DIFFICULTY_EASY);
        AddDifficultyItem(Constant.DIFFICULTY_HARD);
        AddDifficultyItem(Constant.DIFFICULTY_DEVIL);
    }

    private void AddDifficultyItem(int difficulty)
    {
        var itemView = Instantiate(difficultyItemPrefab, difficultyItemList);
        var item = itemView.GetComponent<DifficultyItem>();
        item.UpdateData(difficulty, difficultyInfoItemPrefab);
    }

    public void HandleReturnButton()
    {
        // Hiding this panel and then showing MainMenu reverses MainMenu.HandleRestartButton, which
        // opened this panel and hid the menu.
        Hide(null);
        MainMenu.Instance.Show();
    }
}
