/*
 * Fills one skill entry. A locked skill shows the generic icon from Skill/-1 and question marks.
 * An unlocked skill loads its icon from Skill/ plus its id and takes its name and description from
 * a fixed switch over the two known ids, and any other id gets null text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillItem : MonoBehaviour
{
    public Image iconImage;
    public Text nameText;
    public Text introText;

    // 更新局内数据
    public void UpdateData(int skillId, bool locked)
    {
        if (locked)
        {
            iconImage.sprite = Resources.Load<Sprite>("Skill/-1");
            nameText.text = "？？？";
            introText.text = "？？？？？？";
        }
        else
        {
            iconImage.sprite = Resources.Load<Sprite>("Skill/" + skillId);
            string skillName, skillIntro;
            switch (skillId)
            {
                case Constant.SKILL_ID_VACCINE:
                    skillName = "接种疫苗";
                    skillIntro = "开局时所有人处于已接种过疫苗的状态，游戏前90天病毒的传染性和致死率大幅下降。";
                    break;
                case Constant.SKILL_ID_PRECISE:
                    skillName = "精准防控";
                    skillIntro = "封闭管理状态下小区每日减少的民心大幅下降，但是相应的感染概率略有上升。";
                    break;
                default:
                    skillName = null;
                    skillIntro = null;
                    break;
            }
            nameText.text = skillName;
            introText.text = skillIntro;
        }
    }
}
