/*
 * Fills one ending-condition row, showing the zero-based index as a 1-based number next to the
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultConditionItem : MonoBehaviour
{
    public Text indexText;
    public Text contentText;

    public void UpdateData(int index, string content)
    {
        indexText.text = (index + 1).ToString();
        contentText.text = content;
    }
}
