/*
 * Keeps a BoxCollider2D sized to the object's RectTransform and answers geometry questions that
 * moving residents ask when they touch it. Awake caches both components and sizes the collider
 * once. OnSizeUpdate has to run again whenever the rect changes, because it also refreshes the
 * threshold that UseVerticalNormal reads.
 */
using UnityEngine;

public class MyBoxCollider2D : MonoBehaviour
{
	[HideInInspector]
	public BoxCollider2D boxCollider2D;

	[HideInInspector]
	public RectTransform rectTransform;

	/// <summary>
	/// Absolute cosine of the rect diagonal's angle: a 300×400 rect normalizes to (0.6, 0.8),
	/// giving 0.6.
	/// </summary>
	private float verticalNormalThreshold;

	[HideInInspector]
	public bool weak = false;

	void Awake()
    {
		boxCollider2D = GetComponent<BoxCollider2D>();
		rectTransform = GetComponent<RectTransform>();

		OnSizeUpdate();
    }

	/// <summary>
	/// Copies the rect onto the collider; offset uses rect.center so a pivot other than the middle
	/// still lines the box up with the visible rect.
	/// </summary>
	public void OnSizeUpdate()
	{
		Rect rect = rectTransform.rect;

		boxCollider2D.offset = rect.center;
		boxCollider2D.size = new Vector2(rect.width, rect.height);

		Vector2 diagonal = new Vector2(rect.width, rect.height);
		diagonal.Normalize();
		verticalNormalThreshold = Mathf.Abs(Vector2.Dot(Vector2.right, diagonal));
	}

	/// <summary>
	/// True when pos lies nearer the local up axis than the corner diagonal does, i.e. it is beside
	/// the top or bottom face; with threshold 0.6, a point straight above gives dot 0 and returns
	/// true.
	/// </summary>
	public bool UseVerticalNormal(Vector2 pos)
	{
		Vector2 dir = pos - (Vector2)transform.position;
		dir.Normalize();
		return Mathf.Abs(Vector2.Dot(transform.right, dir)) < verticalNormalThreshold;
	}

	/// <summary>
	/// If transform.forward is the z axis, each cross product turns its vector a quarter turn, so
	/// matching signs on both components means velocity heads into about the same quadrant as the
	/// offset to this object.
	/// </summary>
	public bool IsApproaching(Vector2 pos, Vector2 velocity)
	{
		Vector2 diff = (Vector2)transform.position - pos;
		Vector2 leftSide1 = Vector3.Cross(transform.forward, diff);
		Vector2 leftSide2 = Vector3.Cross(transform.forward, velocity);

		bool xEqual = leftSide1.x > 0 == leftSide2.x > 0;
		bool yEqual = leftSide1.y > 0 == leftSide2.y > 0;

		return xEqual && yEqual;
	}

	/// <summary>
	/// ResidentIcon lets rampage residents pass through obstacles marked weak.
	/// </summary>
	public void SetAsWeakObstacle()
	{
		weak = true;

		gameObject.layer = LayerMask.NameToLayer(Constant.LAYER_WEAKOBSTACLE);
	}
}
