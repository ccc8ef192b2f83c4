/*
 * A single modal dialog reused for alerts, yes/no confirmations and skippable confirmations. Each
 * call replaces the stored callback, shows the panel and hides the light prompt. The confirm and
 * cancel handlers hide the panel first and then pass the pressed button to the callback. A
 * skippable confirmation stores its "don't ask again" choice in PlayerPrefs under the caller's
 * key; once that choice is set, the dialog confirms immediately.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Fenlenia.UI;

public class DialogPanel : PopUpPanel
{
    public enum ButtonType
    {
        CONFIRM = 0,
        CANCEL = 1
    }

    public static DialogPanel Instance;

    public Text text;

    public Text skipText;
    public Toggle skipToggle;

    private string key;

    public Button confirmButton;
    public Button cancelButton;

    /// <summary>
    /// Each call assigns this with =, so only the latest caller is notified and an earlier pending
    /// callback is dropped.
    /// </summary>
    public event System.Action<ButtonType> callback;

    protected override void Init()
    {
        base.Init();
        Instance = this;
    }

    public void Alert(string content, System.Action<ButtonType> callback = null)
    {
        text.text = content;

        confirmButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(false);
        skipToggle.gameObject.SetActive(false);

        this.callback = callback;

        Show();

        LightPromptPanel.Instance.Hide(null);
    }

    public void Confirm(string content, System.Action<ButtonType> callback = null)
    {
        text.text = content;

        confirmButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(true);
        skipToggle.gameObject.SetActive(false);

        this.callback = callback;

        Show();

        LightPromptPanel.Instance.Hide(null);
    }

    public void ConfirmSkippable(string content, string key, string skipContent, System.Action<ButtonType> callback = null)
    {
        this.callback = callback;

        // Any nonzero stored value means skip: CONFIRM is delivered at once without showing the
        // text.
        int preChoice = PlayerPrefs.GetInt(key, 0);
        if (preChoice != 0)
        {
            HandleConfirm();
            return;
        }

        this.key = key;

        text.text = content;

        skipText.text = skipContent;
        // Sets the toggle without notification, so OnToggleValueChanged does not overwrite the
        // saved choice during setup.
        skipToggle.SetIsOnWithoutNotify(false);
        skipToggle.gameObject.SetActive(true);
        
        confirmButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(true);

        Show();

        LightPromptPanel.Instance.Hide(null);
    }

    public void HandleConfirm()
    {
        // Hide runs before the callback, so a callback that opens this dialog again (as the
        // quarantine flow does) comes after the hide and is not closed by it.
        Hide(null);
        callback?.Invoke(ButtonType.CONFIRM);
    }

    public void HandleCancel()
    {
        Hide(null);
        callback?.Invoke(ButtonType.CANCEL);
    }

    public void OnToggleValueChanged(bool value)
    {
        // Writes to the key from the last ConfirmSkippable and saves it immediately.
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }
}
