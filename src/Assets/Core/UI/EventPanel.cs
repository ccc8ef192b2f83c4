/*
 * Shows an EventData in a modal with either a single confirm button or two or three choice
 * buttons, based on the event's type. Show(EventData) sets up the buttons before calling the base
 * Show. Each choice handler asks the event to apply its option to GameData; it hides the panel
 * only on success and otherwise greys out that choice so the player can try another. Every hide in
 * guide mode sets ContinueGuide, and Clear drops the held event.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EventPanel : Fenlenia.UI.Panel
{
    public static EventPanel Instance;

    public Text titleText;
    public Text introText;
    public GameObject tipsText;
    public Button confirmButton;
    public Button choose1Button;
    public Button choose2Button;
    public Button choose3Button;

    /// <summary>
    /// Set by Show(EventData) and read by the choice and blank-click handlers, which therefore
    /// depend on the panel having been opened through that overload.
    /// </summary>
    EventData eventData;

    protected override void Init()
    {
        base.Init();

        Instance = this;
    }

    protected override void Clear()
    {
        base.Clear();

        eventData = null;
    }

    public void Show(EventData eventData)
    {
        this.eventData = eventData;
        this.titleText.text = EventData.GetName(eventData.id);
        this.introText.text = eventData.GetIntro();

        // Each shown choice button is enabled again here, because an earlier event may have
        // disabled it after a failed option.
        switch (eventData.GetEventType())
        {
            case EventData.TYPE_CHOOSE_2:
                confirmButton.gameObject.SetActive(false);
                choose1Button.gameObject.SetActive(true);
                choose1Button.interactable = true;
                UIUtils.Enable(choose1Button.gameObject);
                choose2Button.gameObject.SetActive(true);
                choose2Button.interactable = true;
                UIUtils.Enable(choose2Button.gameObject);
                choose3Button.gameObject.SetActive(false);
                tipsText.SetActive(false);
                break;
            case EventData.TYPE_CHOOSE_3:
                confirmButton.gameObject.SetActive(false);
                choose1Button.gameObject.SetActive(true);
                choose1Button.interactable = true;
                UIUtils.Enable(choose1Button.gameObject);
                choose2Button.gameObject.SetActive(true);
                choose2Button.interactable = true;
                UIUtils.Enable(choose2Button.gameObject);
                choose3Button.gameObject.SetActive(true);
                choose3Button.interactable = true;
                UIUtils.Enable(choose3Button.gameObject);
                tipsText.SetActive(false);
                break;
            // Any other type falls back to the confirm layout: the confirm button and the tip
            // text, with no choice buttons.
            default:
                confirmButton.gameObject.SetActive(true);
                choose1Button.gameObject.SetActive(false);
                choose2Button.gameObject.SetActive(false);
                choose3Button.gameObject.SetActive(false);
                tipsText.SetActive(true);
                break;
        }

        // Base Show comes last, so the panel appears already set up for this event.
        Show();
    }

    public void HandleConfirmButton()
    {
        Hide();
    }

    public void HandleChoose1Button()
    {
        // A false result keeps the panel open and disables only this button; a true result closes
        // the panel.
        var success = eventData.ProcessOption(GameData.Instance, EventData.OPTION_1);
        if (!success)
        {
            choose1Button.interactable = false;
            UIUtils.Disable(choose1Button.gameObject);
        }
        else
        {
            Hide();
        }
    }

    public void HandleChoose2Button()
    {
        var success = eventData.ProcessOption(GameData.Instance, EventData.OPTION_2);
        if (!success)
        {
            choose2Button.interactable = false;
            UIUtils.Disable(choose2Button.gameObject);
        }
        else
        {
            Hide();
        }
    }

    public void HandleChoose3Button()
    {
        var success = eventData.ProcessOption(GameData.Instance, EventData.OPTION_3);
        if (!success)
        {
            choose3Button.interactable = false;
            UIUtils.Disable(choose3Button.gameObject);
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// Only confirm-type events close on a blank click; choice events must be answered with a
    /// button.
    /// </summary>
    public void HandleClickHide()
    {
        if (eventData.GetEventType() != EventData.TYPE_CONFIRM)
        {
            return;
        }

        Hide();
    }

    /// <summary>
    /// Runs whenever the panel hides, whether by confirm, a successful choice or a blank click, so
    /// guide mode resumes however the event ends.
    /// </summary>
    protected override void AfterHide(System.Action callback = null)
    {
        base.AfterHide(callback);

        if (DataBinder.Instance.guideMode)
        {
            DataBinder.Instance.ContinueGuide = true;
        }
    }
}
