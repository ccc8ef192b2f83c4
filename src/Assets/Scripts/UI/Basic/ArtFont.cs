/*
 * Shows a string as a row of Image children, one per character. Each child is named after its
 * character and gets the sprite of that name, either from a sprite sheet through UIUtils or from
 * Resources under resPath. SetValue calls Clear first; Destroy only takes effect at the end of the
 * frame, so the old children still count in childCount until then.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 艺术字：每个字符一个Image子节点，图片以字符命名
/// </summary>
public class ArtFont : MonoBehaviour
{
    public string resPath;
    // 图片是否来自图集
    public bool spriteSheet;

    public void SetValue(string value)
    {
        Clear();
        foreach (char c in value)
        {
            string charName = c.ToString();
            GameObject charObject = new GameObject(charName);
            charObject.transform.SetParent(transform, false);
            Image image = charObject.AddComponent<Image>();
            if (spriteSheet)
            {
                image.sprite = UIUtils.GetSpriteFromSheet(resPath, charName);
            }
            else
            {
                image.sprite = Resources.Load<Sprite>(resPath + "/" + charName);
            }
            image.SetNativeSize();
        }
    }

    public void Clear()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }
}
