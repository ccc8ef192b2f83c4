/*
 * Lays out the community icons on a draggable map and keeps them in step with DataBinder events.
 * Init sizes the translate rect from the grid's rows and columns, centres it on the canvas and
 * adds one CommunityIcon per CommunityData at a cell position from GetPosXByColumn and
 * GetPosYByRow. Drag handlers move the map but keep it covering the screen. Lock, state and
 * operation-mode events refresh individual icons, found by treating a community id as a child
 * index plus one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

// 管理所有小区的容器
public class CommunitiesPanel : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public static CommunitiesPanel Instance;

    public GameObject communityIconPrefab;
    public Canvas canvas;
    public RectTransform translateRectTransform;
    public RectTransform scaleRectTransform;
    public RectTransform communitiesContainer;
    public BoxBounds boxBounds;
    public GameObject residentPreviewPrefab;

    private int rows;
    private int columns;
    /// <summary>
    /// Pointer position at the last drag step, used to turn each OnDrag into a delta.
    /// </summary>
    private Vector2 mousePosition;

    private void Awake()
    {
        Instance = this;
        DataBinder.Instance.OnLockStateChanged += OnLockStateChanged;
        DataBinder.Instance.OnCommunityStateChanged += OnStateChanged;
        DataBinder.Instance.OnOperationModeChanged2 += OnOperationModeChanged;
    }
    private void OnDestroy()
    {
        DataBinder.Instance.OnLockStateChanged -= OnLockStateChanged;
        DataBinder.Instance.OnCommunityStateChanged -= OnStateChanged;
        DataBinder.Instance.OnOperationModeChanged2 -= OnOperationModeChanged;
    }

    public void Init(int rows, int columns, List<CommunityData> communityDatas)
    {
        this.rows = rows;
        this.columns = columns;
        // One 300-unit cell per column plus one more, plus 100. For 5 columns this gives 1900,
        // which leaves a 350-unit margin on both sides of the icon centres (first at 350, last at
        // 1550).
        float width = 300f * (columns + 1) + 100f;
        float height = 300f * (rows + 1) + 100f;
        float canvasWidth = Screen.width / canvas.scaleFactor;
        float canvasHeight = Screen.height / canvas.scaleFactor;
        // The map is never smaller than the visible canvas, so dragging always has bounds to clamp
        // against.
        if (width < canvasWidth)
        {
            width = canvasWidth;
        }
        if (height < canvasHeight)
        {
            height = canvasHeight;
        }
        translateRectTransform.sizeDelta = new Vector2(width, height);
        // Centres the map. A 2500-wide map on a 1920-wide canvas starts at x = -290. When the map
        // was raised to canvas size, the offset is 0.
        translateRectTransform.anchoredPosition = new Vector2((canvasWidth - width) / 2, (canvasHeight - height) / 2);
        scaleRectTransform.localScale = Vector2.one;
        // Refreshes the box bounds so they match the new map size.
        boxBounds.OnSizeUpdate();
        if (communityDatas != null && communityDatas.Count > 0)
        {
            foreach (CommunityData communityData in communityDatas)
            {
                Add(communityData);
            }
        }
    }
    private void Add(CommunityData communityData)
    {
        int row = communityData.row;
        int column = communityData.column;
        float posX = GetPosXByColumn(column);
        float posY = GetPosYByRow(row);
        var gameObj = Instantiate(communityIconPrefab, communitiesContainer);
        CommunityIcon communityIcon = gameObj.GetComponent<CommunityIcon>();
        communityIcon.UpdateData(communityData, posX, posY, residentPreviewPrefab);
    }
    public void Clear()
    {
        for (int i = communitiesContainer.childCount - 1; i >= 0; i--)
        {
            CommunityIcon communityIcon = communitiesContainer.GetChild(i).GetComponent<CommunityIcon>();
            communityIcon.Clear();
            Destroy(communityIcon.gameObject);
        }
    }
    public float GetPosXByColumn(int column)
    {
        // Column 0 is centred at 350, and each later column is 300 further along. GetPosYByRow
        // uses the same spacing for rows.
        return 300f * (column + 1) + 50f;
    }
    public float GetPosYByRow(int row)
    {
        return 300f * (row + 1) + 50f;
    }

    public void OnDrag(PointerEventData pointerEventData)
    {
        Vector2 prePos = translateRectTransform.localPosition;
        Vector2 size = translateRectTransform.sizeDelta;
        // Adds the pointer movement since the previous drag event to the map's current local
        // position.
        float posX = prePos.x + Input.mousePosition.x - mousePosition.x;
        float posY = prePos.y + Input.mousePosition.y - mousePosition.y;
        // The screen's bottom-left and top-right corners, taken into scaleRectTransform's local
        // space. Clamping against them stops the map edges from moving inside the screen.
        var min = scaleRectTransform.InverseTransformPoint(Vector2.zero);
        var max = scaleRectTransform.InverseTransformPoint(new Vector2(Screen.width, Screen.height));
        if (posX > min.x)
        {
            posX = min.x;
        } else if (posX + size.x < max.x)
        {
            posX = max.x - size.x;
        }
        if (posY > min.y)
        {
            posY = min.y;
        } else if (posY + size.y < max.y)
        {
            posY = max.y - size.y;
        }
        translateRectTransform.localPosition = new Vector2(posX, posY);
        // Stored after clamping, so the next delta is measured from this event's pointer position.
        mousePosition = Input.mousePosition;
    }

    public void OnBeginDrag(PointerEventData pointerEventData)
    {
        mousePosition = Input.mousePosition;
    }

    public void OnEndDrag(PointerEventData pointerEventData)
    {
    }

    private void OnLockStateChanged(CommunityData communityData)
    {
        int index = communityData.id;
        // Finds the icon at child index id - 1. This matches the right community only when the
        // icons were added in id order starting at 1.
        var child = communitiesContainer.GetChild(index - 1);
        var communityIcon = child.GetComponent<CommunityIcon>();
        communityIcon.UpdateLockStateView();
        communityIcon.UpdateGatesView();
    }

    private void OnStateChanged(CommunityData communityData)
    {
        int index = communityData.id;
        var child = communitiesContainer.GetChild(index - 1);
        var communityIcon = child.GetComponent<CommunityIcon>();
        communityIcon.UpdateState();
    }

    public Transform GetCommunityIcon(int communityId)
    {
        return communitiesContainer.GetChild(communityId - 1);
    }

    public Vector2 GetBottomLeftPos()
    {
        return Vector2.zero;
    }

    public Vector2 GetTopRightPos()
    {
        return translateRectTransform.sizeDelta;
    }

    private void OnOperationModeChanged(int oldValue, int value)
    {
        // Preview toggling applies only in stage game mode.
        if (DataBinder.Instance.gameMode != Constant.GAME_MODE_STAGE) return;
        // Entering stream mode hides every resident preview, and leaving it shows them again.
        // Changes between two other modes leave the previews as they are.
        if (value == Constant.OPERATION_MODE_STREAM)
        {
            for (int i = communitiesContainer.childCount - 1; i >= 0; i--)
            {
                communitiesContainer.GetChild(i).GetComponent<CommunityIcon>().ShowResidentPreviews(false);
            }
        } else if (oldValue == Constant.OPERATION_MODE_STREAM)
        {
            for (int i = communitiesContainer.childCount - 1; i >= 0; i--)
            {
                communitiesContainer.GetChild(i).GetComponent<CommunityIcon>().ShowResidentPreviews(true);
            }
        }
    }
}
