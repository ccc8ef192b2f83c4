/*
 * Displays one title and content pair as a row in a difficulty's information list.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlenia.UI;

public class DifficultyInfoItem : MonoBehaviour
{
    public Text titleText;
    public Text contentText;

    public void UpdateData(string title, string content)
    {
        titleText.text = title;
        contentText.text = content;
    }
}
