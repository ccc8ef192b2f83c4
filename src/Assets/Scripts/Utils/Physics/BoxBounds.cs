/*
 * Drives up to four box colliders on the sides of a box. OnSizeUpdate passes a size change to each
 * assigned side, and ShowOrHideColliders turns each side's GameObject on or off independently.
 * Sides left unassigned are skipped in both.
 */
using UnityEngine;

public class BoxBounds : MonoBehaviour
{
    public MyBoxCollider2D topCollider;
    public MyBoxCollider2D bottomCollider;
    public MyBoxCollider2D leftCollider;
    public MyBoxCollider2D rightCollider;

    public void OnSizeUpdate()
    {
        if (null != topCollider)
        {
            topCollider.OnSizeUpdate();
        }
        if (null != bottomCollider)
        {
            bottomCollider.OnSizeUpdate();
        }
        if (null != leftCollider)
        {
            leftCollider.OnSizeUpdate();
        }
        if (null != rightCollider)
        {
            rightCollider.OnSizeUpdate();
        }
    }

    public void ShowOrHideColliders(bool top, bool bottom, bool left, bool right)
    {
        if (null != topCollider)
        {
            // Each flag controls one side only, so true, false, false, false leaves just the top
            // active.
            topCollider.gameObject.SetActive(top);
        }
        if (null != bottomCollider)
        {
            bottomCollider.gameObject.SetActive(bottom);
        }
        if (null != leftCollider)
        {
            leftCollider.gameObject.SetActive(left);
        }
        if (null != rightCollider)
        {
            rightCollider.gameObject.SetActive(right);
        }
    }
}
