/*
 * Helpers for UI images: greying out a GameObject's Image components by swapping their material,
 * and looking up a sprite by name in a Resources sprite sheet.
 */
using UnityEngine.UI;
using UnityEngine;

public class UIUtils
{
    /// <summary>
    /// Greys every Image under the object, the object itself included, with the Gray material;
    /// clicks are not blocked, so callers also set interactable.
    /// </summary>
    public static void Disable(GameObject gameObject)
    {
        var material = Resources.Load<Material>("Materials/Gray");
        foreach (var item in gameObject.GetComponentsInChildren<Image>())
        {
            item.material = material;
        }
    }
    
    public static void Enable(GameObject gameObject)
    {
        foreach (var item in gameObject.GetComponentsInChildren<Image>())
        {
            // Null returns each Image to the default UI material.
            item.material = null;
        }
    }

    public static Sprite GetSpriteFromSheet(string resPath, string name)
    {
        // Returns the first sprite whose name matches exactly, or null if none does.
        var sprites = Resources.LoadAll<Sprite>(resPath);
        foreach(var item in sprites)
        {
            if(name == item.name)
            {
                return item;
            }
        }
        return null;
    }
}
