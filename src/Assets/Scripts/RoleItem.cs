/*
 * Shows one selectable role avatar in a toggle group. Locked roles get a lock marker and a gray
 * material, and turning the toggle on writes this role's id and locked state to DataBinder.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RoleItem : MonoBehaviour
{
    public Image avatarImage;
    public GameObject lockImage;
    public Toggle toggle;

    private int roleId;
    private bool locked;

    public void UpdateData(int roleId, bool locked, ToggleGroup toggleGroup)
    {
        this.roleId = roleId;
        this.locked = locked;
        this.avatarImage.sprite = Resources.Load<Sprite>("Role/Avatar/" + roleId);
        if (locked)
        {
            this.lockImage.SetActive(true);
            this.avatarImage.material = Resources.Load<Material>("Materials/Gray");
        }
        else
        {
            this.lockImage.SetActive(false);
            this.avatarImage.material = null;
        }
        toggle.group = toggleGroup;

        if (roleId == DataBinder.Instance.SelectedRoleId)
        {
            // Without notify, restoring the current selection does not fire OnToggleValueChanged;
            // items for other roles leave their toggle unchanged.
            this.toggle.SetIsOnWithoutNotify(true);
        }
    }

    public void Clear()
    {
        // Detaches the toggle from its group.
        toggle.group = null;
    }

    public void OnToggleValueChanged(bool value)
    {
        // Turning a toggle off writes nothing; only the newly selected item updates DataBinder.
        if (value)
        {
            DataBinder.Instance.selectedRoleLocked = this.locked;
            DataBinder.Instance.SelectedRoleId = this.roleId;
        }
    }
}
