/*
 * Shows one stage button. A locked stage shows only the lock image and cannot be clicked, while an
 * unlocked one shows its number and, if finished, the done mark. A click hides the stage chooser
 * and starts the stage id stored by UpdateData.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageItem : MonoBehaviour
{
    public Button button;
    public Text text;
    public GameObject lockImage;
    public GameObject doneImage;

    private int stageId;
    private bool locked;

    public void UpdateData(int stageId, bool locked, bool done)
    {
        this.stageId = stageId;
        this.locked = locked;
        if (locked)
        {
            lockImage.SetActive(true);
            text.gameObject.SetActive(false);
            doneImage.SetActive(false);
            button.interactable = false;
        }
        else
        {
            lockImage.SetActive(false);
            text.gameObject.SetActive(true);
            text.text = stageId.ToString();
            doneImage.SetActive(done);
            button.interactable = true;
        }
    }

    public void HandleClick()
    {
        ChooseStagePanel.Instance.Hide();
        StageManager.Instance.StartStage(stageId);
    }
}
