/*
 * Shows the playable roles as a toggle list and keeps a detail area (name, intro, portrait, skill,
 * start button) in step with the role selected in DataBinder. Each time the panel is shown,
 * AfterShow fills the detail area for the current selection and then adds one RoleItem per role.
 * Later selection changes reach OnSelectedRoleChanged through the DataBinder event that Init
 * subscribes. Clear destroys the role and skill items that showing the panel created.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Fenlenia.UI;

public class ChooseRolePanel : Panel
{
    public static ChooseRolePanel Instance = null;

    public GameObject roleItemPrefab;
    public Transform roleItemList;
    public ToggleGroup roleItemToggleGroup;
    public Text nameText;
    public Text introText;
    public Image portraitImage;
    public GameObject skillItemPrefab;
    public Transform skillItemList;
    public Button startButton;

    protected override void Init()
    {
        base.Init();
        Instance = this;
        // The subscription is removed in OnDestroy, so a destroyed panel no longer receives
        // selection events.
        DataBinder.Instance.OnSelectedRoleIdChanged += OnSelectedRoleChanged;
    }
    private void OnDestroy()
    {
        DataBinder.Instance.OnSelectedRoleIdChanged -= OnSelectedRoleChanged;
    }
    protected override void Clear()
    {
        base.Clear();
        // Destroy is deferred to the end of the frame, so the child count stays the same during
        // the loop. Walking backward by index still visits every child once.
        for (int i = roleItemList.childCount - 1; i >= 0; i--)
        {
            Transform child = roleItemList.GetChild(i);
            child.GetComponent<RoleItem>().Clear();
            Destroy(child.gameObject);
        }
        ClearSkills();
    }
    private void ClearSkills()
    {
        for (int i = skillItemList.childCount - 1; i >= 0; i--)
        {
            Destroy(skillItemList.GetChild(i).gameObject);
        }
    }
    protected override void AfterShow(params System.Object[] args)
    {
        base.AfterShow(args);
        // Fills the detail area for the role already selected before any role item exists, so the
        // panel never shows stale text or skills.
        OnSelectedRoleChanged(DataBinder.Instance.SelectedRoleId);
        AddRoleItem(Constant.ROLE_ID_XIAOBAI);
        AddRoleItem(Constant.ROLE_ID_ZHAOGUOZHONG);
        AddRoleItem(Constant.ROLE_ID_WANGMO);
    }

    private void AddRoleItem(int roleId)
    {
        bool locked = false;
        // ROLE_ID_XIAOBAI is always unlocked. Other roles stay locked unless their PlayerPrefs
        // entry is above zero, and a missing key reads as the default 0, which means locked.
        if (roleId != Constant.ROLE_ID_XIAOBAI)
        {
            locked = PlayerPrefs.GetInt(Constant.KEY_ROLE_LOCKED_PREFIX + roleId, 0) <= 0;
        }
        GameObject gameObj = Instantiate(roleItemPrefab, roleItemList);
        RoleItem roleItem = gameObj.GetComponent<RoleItem>();
        roleItem.UpdateData(roleId, locked, roleItemToggleGroup);
    }

    private void OnSelectedRoleChanged(int value)
    {
        ClearSkills();
        // Reads the lock flag from DataBinder instead of from the role item, so that flag must
        // already be updated when this event fires.
        bool locked = DataBinder.Instance.selectedRoleLocked;
        // A value of -1 means no skill. Only roles with a case that sets a skill id get a skill
        // item, through the skillId > 0 check below.
        int skillId = -1;
        nameText.text = Constant.GetRoleCname(value);
        switch (value)
        {
            case Constant.ROLE_ID_XIAOBAI:
                introText.text = "政府管理菜鸟";
                break;
            case Constant.ROLE_ID_ZHAOGUOZHONG:
                introText.text = "政府管理老兵";
                skillId = Constant.SKILL_ID_VACCINE;
                break;
            case Constant.ROLE_ID_WANGMO:
                introText.text = "封神爱好者";
                skillId = Constant.SKILL_ID_PRECISE;
                break;
        }
        // Portrait sprites are looked up by role id under Resources, for example "Role/Portrait/2"
        // for role 2.
        portraitImage.sprite = Resources.Load<Sprite>("Role/Portrait/" + value);
        if (locked)
        {
            // A locked role gets a gray portrait and a start button that cannot be clicked. The
            // unlocked branch resets the material to null so the gray look does not carry over to
            // the next role.
            portraitImage.material = Resources.Load<Material>("Materials/Gray");
            startButton.interactable = false;
            UIUtils.Disable(startButton.gameObject);
        }
        else
        {
            portraitImage.material = null;
            startButton.interactable = true;
            UIUtils.Enable(startButton.gameObject);
        }
        if (skillId > 0)
        {
            AddSkillItem(skillId, locked);
        }
    }

    private void AddSkillItem(int skillId, bool locked)
    {
        GameObject gameObj = Instantiate(skillItemPrefab, skillItemList);
        SkillItem skillItem = gameObj.GetComponent<SkillItem>();
        skillItem.UpdateData(skillId, locked);
    }

    public void HandleReturnButton()
    {
        Hide();
        // Returning goes back to the difficulty selection panel, not to the main menu.
        ChooseDifficultyPanel.Instance.Show();
    }

    public void HandleStartButton()
    {
        Hide();
        GameManager.Instance.StartNewGame();
    }
}
