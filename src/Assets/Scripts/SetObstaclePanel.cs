/*
 * Lets the player place or re-place one obstacle. CreateObstacle builds a new view from its data
 * (box, line or BigWhite wall) and ShowObstacle reparents an already placed one; both then call
 * Show, whose AfterShow sets the operation mode and the buttons. Drags and rotations move this
 * panel, which carries the obstacle, and every change rechecks overlap through IsValidPosition,
 * which caches validPosition for HandleConfirmButton. Edit mode only reshapes a BigWhite wall, at
 * the end chosen by editFirst, and charges or refunds the BigWhite quota in gameData. Confirm
 * hands the obstacle to ObstaclesContainer and saves its pose, while cancel clears the pose and
 * returns any quota.
 */
using System.Collections.Generic;
using Fenlenia.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SetObstaclePanel : Panel, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    // 单例对象
    public static SetObstaclePanel Instance;
    // 设置在障碍物摆放界面被选中时，摆放完立即回到初始方向
    private static bool resetAfterRotate = true;

    // 对内属性（一般是模板对象、锚点等，不含状态和数据）
    public Canvas canvas;
    /// <summary>
    /// Root prefab for every obstacle; each Generate method reads the ObstacleView component from
    /// its instance, so the prefab must carry one.
    /// </summary>
    public GameObject obstacleViewPrefab;
    public GameObject boxObstaclePrefab;
    public GameObject lineObstaclePrefab;
    public GameObject bigWhiteObstaclePrefab;
    /// <summary>
    /// Its sprite is swapped by UpdateStateImage to show whether the current spot is free.
    /// </summary>
    public Image stateImage;
    /// <summary>
    /// HandleRotate sets this panel's rotation from the mouse, and topRotatePanel always gets the
    /// same value; it is also the plane used to turn the mouse position into a world point.
    /// </summary>
    public RectTransform bottomRotatePanel;
    public RectTransform topRotatePanel;
    /// <summary>
    /// Parent for the held obstacle while the panel is open; ShowObstacle moves a placed obstacle
    /// here and keeps its world pose.
    /// </summary>
    public Transform obstaclePanel;
    // 底部按钮
    public GameObject editButton;
    /// <summary>
    /// Together with editButton and rotateButton, these are shown only outside edit mode;
    /// OnEditModeChanged decides which set is visible.
    /// </summary>
    public GameObject confirmButton;
    public GameObject cancelButton;
    // 人墙编辑界面按钮
    public GameObject addNodeButton;
    /// <summary>
    /// These four buttons are visible only while a BigWhite wall is in edit mode.
    /// </summary>
    public GameObject deleteNodeButton;
    public GameObject returnButton;
    public GameObject switchButton;
    public GameObject rotateButton;

    // 选中的障碍物
    private ObstacleView obstacle;
    // 碰撞检查的过滤参数
    private ContactFilter2D contactFilter2D;

    // 一般摆放状态/编辑人墙状态
    private bool editMode;
    // 编辑人墙时，是否正在编辑第一个点
    private bool editFirst;
    // 当前障碍物位置是否有效
    private bool validPosition;
    // 鼠标上一次所在位置
    private Vector2 mousePosition;

    /// <summary>
    /// Registers this panel as the static Instance and builds the overlap filter once, so
    /// IsValidPosition counts only colliders on the community, resident, obstacle and weak-obstacle
    /// layers.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        Instance = this;
        LayerMask mask = LayerMask.GetMask(Constant.LAYER_COMMUNITY, Constant.LAYER_RESIDENT, Constant.LAYER_OBSTACLE, Constant.LAYER_WEAKOBSTACLE);
        contactFilter2D = new ContactFilter2D();
        contactFilter2D.SetLayerMask(mask);
    }

    // 摆放一个新的障碍物
    public void CreateObstacle(ObstacleData obstacleData)
    {
        // Any obstacle held before is destroyed first, so the panel holds at most one obstacle.
        ClearObstacle();
        // 障碍物位置（位于界面中心）
        bottomRotatePanel.rotation = Quaternion.identity;
        topRotatePanel.rotation = Quaternion.identity;
        // Finds the world point on the canvas plane under the screen centre and moves the panel
        // there. Screen.width / 2 is integer division, so a width of 1921 gives 960.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(
            canvas.GetComponent<RectTransform>(),
            new Vector2(Screen.width / 2, Screen.height / 2),
            canvas.worldCamera, out Vector3 pos);
        transform.position = pos;
        // 生成障碍物
        ObstacleView obstacleView;
        // The data type picks the generator. BigWhite data is passed as LineObstacleData, and any
        // type that is neither box nor BigWhite goes to the plain line generator.
        switch (obstacleData.type)
        {
            case Constant.OBSTACLE_TYPE_BOX:
                obstacleView = GenerateBoxObstacle(obstacleData as BoxObstacleData);
                break;
            case Constant.OBSTACLE_TYPE_BIGWHITE:
                obstacleView = GenerateBigWhiteObstacle(obstacleData as LineObstacleData);
                break;
            default:
                obstacleView = GenerateLineObstacle(obstacleData as LineObstacleData);
                break;
        }
        // The field is set before Show so that AfterShow finds the obstacle and prepares its edit
        // state.
        obstacle = obstacleView;
        Show();
    }

    // 标记一个已摆放障碍物被选中
    public void ShowObstacle(ObstacleView obstacleView)
    {
        // Clearing happens before the new assignment, so it destroys the obstacle held earlier,
        // not the one passed in.
        ClearObstacle();
        obstacle = obstacleView;
        // 获取记录的位姿
        Transform trans = obstacle.transform;
        Quaternion rotation = trans.rotation;
        // 附上新的上层父节点
        transform.position = trans.position;
        // The panel has already moved to the obstacle's position, and reparenting with
        // worldPositionStays true keeps the obstacle where it was.
        obstacle.transform.SetParent(obstaclePanel, true);
        // 制作障碍物保持拖动前面朝向，将障碍物的旋转还原，父节点旋转到记录的值
        if (!resetAfterRotate)
        {
            trans.localRotation = Quaternion.identity;
            bottomRotatePanel.rotation = rotation;
            topRotatePanel.rotation = rotation;
        }
        int type = obstacle.obstacleData.type;
        // A placed line or BigWhite obstacle uses its per-segment box colliders. While selected it
        // switches back to the single edge collider, so IsValidPosition tests the whole shape.
        if (type == Constant.OBSTACLE_TYPE_LINE || type == Constant.OBSTACLE_TYPE_BIGWHITE)
        {
            SwitchColliderForLineObstacle(obstacle, true);
        }
        // 显示障碍物摆放面板
        Show();
    }

    /// <summary>
    /// The operation mode is set even when no obstacle is held. With one, the panel starts in
    /// placement mode, a BigWhite wall starts with its first point selected, the buttons are laid
    /// out and the validity image is refreshed.
    /// </summary>
    protected override void AfterShow(params object[] args)
    {
        base.AfterShow(args);
        DataBinder.Instance.OperationMode = Constant.OPERATION_MODE_SET_OBSTACLE;
        if (null == obstacle)
        {
            return;
        }
        // 默认一般摆放模式
        editMode = false;
        if (obstacle.obstacleData.type == Constant.OBSTACLE_TYPE_BIGWHITE)
        {
            editFirst = true;
        }
        OnEditModeChanged();
        // IsValidPosition also refreshes the cached validPosition that HandleConfirmButton checks.
        UpdateStateImage(IsValidPosition());
    }

    /// <summary>
    /// Destroys any obstacle still held and restores the normal operation mode. A confirmed
    /// obstacle is not affected, because HandleConfirmButton sets the field to null first.
    /// </summary>
    protected override void Clear()
    {
        base.Clear();
        ClearObstacle();
        DataBinder.Instance.OperationMode = Constant.OPERATION_MODE_NORMAL;
    }

    // 清除障碍物节点
    private void ClearObstacle()
    {
        if (null != obstacle)
        {
            Destroy(obstacle.gameObject);
            obstacle = null;
        }
    }

    // 生成一个矩形障碍物节点
    private ObstacleView GenerateBoxObstacle(BoxObstacleData boxObstacleData)
    {
        // 创建物体，设置共用视图组件
        GameObject obstacleObject = Instantiate(obstacleViewPrefab, obstaclePanel);
        // 创建和设置具体视图效果
        GameObject boxObject = Instantiate(boxObstaclePrefab, obstacleObject.transform);
        // 设置碰撞体
        RectTransform rectTrans = boxObject.GetComponent<RectTransform>();
        // The box view is centred on the obstacle root and sized in UI units directly from the
        // data's width and height.
        rectTrans.localPosition = Vector2.zero;
        rectTrans.sizeDelta = new Vector2(boxObstacleData.width, boxObstacleData.height);
        // This box collider becomes the obstacle's collider for overlap tests, and the layer set
        // below decides whether the contact filter of other panels sees it.
        BoxCollider2D boxCollider = boxObject.AddComponent<BoxCollider2D>();
        boxObject.AddComponent<MyBoxCollider2D>();
        boxObject.tag = Constant.TAG_OBSTACLE;
        boxObject.layer = LayerMask.NameToLayer(Constant.LAYER_OBSTACLE);
        // 配置节点组件
        ObstacleView obstacleView = obstacleObject.GetComponent<ObstacleView>();
        obstacleView.obstacleCollider = boxCollider;
        obstacleView.obstacleData = boxObstacleData;
        return obstacleView;
    }

    // 生成一个线形障碍物节点
    private ObstacleView GenerateLineObstacle(LineObstacleData lineObstacleData)
    {
        // Each rawPoints entry stores one segment: x is its length and y its rotation in degrees
        // about Z, as the loop below uses them.
        float height = lineObstacleData.height;
        List<SaveableVector2> rawPoints = lineObstacleData.rawPoints;
        // 创建物体
        GameObject obstacleObject = Instantiate(obstacleViewPrefab, obstaclePanel);
        GameObject lineRootObject = new GameObject();
        Transform lineRootTrans = lineRootObject.transform;
        // 生成碰撞体，用于判断是否重叠
        EdgeCollider2D edgeCollider = lineRootObject.AddComponent<EdgeCollider2D>();
        // An edge radius of half the height gives the edge collider the same thickness as the
        // drawn segments.
        edgeCollider.edgeRadius = height / 2;
        // The points start at the local origin and each segment adds one more, so n segments give
        // n + 1 edge points.
        List<Vector2> points = new List<Vector2>(rawPoints.Count + 1);
        Vector2 lastPos = new Vector2(0, 0);
        points.Add(lastPos);
        foreach (SaveableVector2 saveableLine in rawPoints)
        {
            // 生成障碍物视图
            GameObject lineObject = Instantiate(lineObstaclePrefab, lineRootTrans);
            RectTransform rectTrans = lineObject.GetComponent<RectTransform>();
            // Pivot (0, 0.5) anchors each segment at the middle of its left side, so it starts at
            // lastPos and runs along its own rotation.
            rectTrans.pivot = Vector2.up * 0.5f;
            rectTrans.localPosition = lastPos;
            rectTrans.sizeDelta = new Vector2(saveableLine.x, height);
            rectTrans.localEulerAngles = new Vector3(0, 0, saveableLine.y);
            BoxCollider2D lineCollider = lineObject.AddComponent<BoxCollider2D>();
            // The segment's box collider starts disabled. SwitchColliderForLineObstacle turns
            // these on, and the edge collider off, once the obstacle is placed.
            lineCollider.enabled = false;
            lineObject.AddComponent<MyBoxCollider2D>();
            lineObject.tag = Constant.TAG_OBSTACLE;
            lineObject.layer = LayerMask.NameToLayer(Constant.LAYER_OBSTACLE);
            // 生成碰撞检测
            lastPos += (Vector2)(Quaternion.AngleAxis(saveableLine.y, Vector3.forward) * new Vector3(saveableLine.x, 0));
            points.Add(lastPos);
        }
        edgeCollider.SetPoints(points);
        // 围合视图对象
        lineRootTrans.SetParent(obstacleObject.transform, false);
        lineRootTrans.localPosition = Vector2.zero;
        lineRootTrans.localScale = Vector2.one;
        // 配置节点组件
        ObstacleView obstacleView = obstacleObject.GetComponent<ObstacleView>();
        obstacleView.obstacleCollider = edgeCollider;
        obstacleView.obstacleData = lineObstacleData;
        return obstacleView;
    }

    // 加入一条人墙边
    private void AddLineForBigWhiteObstacle(
        Transform parentTransform,
        Vector2 startPos,
        Vector2 endPos,
        float height,
        bool addFront)
    {
        // Draws one wall segment from startPos to endPos in the parent's local space; the flag
        // passed to UpdateData is whether the game is in stage mode.
        GameObject lineObject = Instantiate(bigWhiteObstaclePrefab, parentTransform);
        lineObject.GetComponent<BigWhiteObstacle>()
            .UpdateData(DataBinder.Instance.gameMode == Constant.GAME_MODE_STAGE);
        RectTransform lineRectTransform = lineObject.GetComponent<RectTransform>();
        lineRectTransform.pivot = Vector2.up * 0.5f;
        lineRectTransform.localPosition = startPos;
        // Length and rotation both come from endPos - startPos; for a start at (0, 0) and an end
        // at (0, 50), the segment is 50 long and turned 90 degrees.
        Vector2 newLength = endPos - startPos;
        float length = newLength.magnitude;
        lineRectTransform.sizeDelta = new Vector2(length, height);
        lineRectTransform.localRotation = Quaternion.FromToRotation(Vector2.right, newLength);
        BoxCollider2D lineCollider = lineObject.AddComponent<BoxCollider2D>();
        // As with line obstacles, the segment collider starts disabled and is enabled only by
        // SwitchColliderForLineObstacle.
        lineCollider.enabled = false;
        lineObject.AddComponent<MyBoxCollider2D>().SetAsWeakObstacle();
        lineObject.tag = Constant.TAG_OBSTACLE;
        // When a node is inserted at the head, the new segment is moved to the front of its
        // siblings, so child order keeps matching point order. OnDrag and HandleDeleteNodeButton
        // rely on the first and last MyBoxCollider2D being the head and tail segments.
        if (addFront)
        {
            lineRectTransform.SetAsFirstSibling();
        }
    }

    // 生成一个曲形障碍物节点
    private ObstacleView GenerateBigWhiteObstacle(LineObstacleData lineObstacleData)
    {
        // Unlike line data, these points are positions in the segment root's space, and one
        // segment is drawn for each pair of neighbouring points, so n points give n - 1 segments.
        float height = lineObstacleData.height;
        // 创建物体
        GameObject obstacleObject = Instantiate(obstacleViewPrefab, obstaclePanel);
        GameObject lineRootObject = new GameObject();
        Transform lineRootTrans = lineRootObject.transform;
        // 生成碰撞体，用于显示和判断是否重叠
        EdgeCollider2D edgeCollider = lineRootObject.AddComponent<EdgeCollider2D>();
        edgeCollider.edgeRadius = height / 2;
        List<Vector2> points = lineObstacleData.GetVector2Points();
        // Reading points[0] needs at least one point; a single point produces no segments.
        Vector2 lastPos = points[0];
        for (int i = 1; i < points.Count; i++)
        {
            Vector2 currentPos = points[i];
            // 生成障碍物视图+恢复时需要的碰撞边
            AddLineForBigWhiteObstacle(lineRootTrans, lastPos, currentPos, height, false);
            lastPos = currentPos;
        }
        edgeCollider.SetPoints(points);
        // 围合视图对象
        lineRootTrans.SetParent(obstacleObject.transform, false);
        lineRootTrans.localPosition = Vector2.zero;
        lineRootTrans.localScale = Vector2.one;
        // 配置节点组件
        ObstacleView obstacleView = obstacleObject.GetComponent<ObstacleView>();
        obstacleView.obstacleCollider = edgeCollider;
        obstacleView.obstacleData = lineObstacleData;
        return obstacleView;
    }

    // 控制显示的UI节点移动，障碍物节点保持不动
    private void MovePanelWithObstacleStay(Vector2 targetPos, bool local)
    {
        // Saves the obstacle's world position before moving the panel and writes it back
        // afterwards, which cancels any movement the obstacle took on from its parent; only the
        // panel and its handles move.
        Vector2 pos = obstacle.transform.position;
        if (local)
        {
            transform.localPosition = targetPos;
        }
        else
        {
            transform.position = targetPos;
        }
        obstacle.transform.position = pos;
    }

    // 调整长度以适应人墙的长度限制
    private Vector2 AdjustLengthForBigWhite(Vector2 relativePos, int leftBigWhiteNum, out int costBigWhiteNum)
    {
        // Clamps a segment vector so that its cost fits the free quota, and reports that cost. For
        // example, if PER_BIG_WHITE_OBSTACLE_LENGTH were 50 and 3 were free, maxLength would be
        // 150, so a vector of length 200 would shrink to 150 at a cost of 3.
        float maxLength = leftBigWhiteNum * Constant.PER_BIG_WHITE_OBSTACLE_LENGTH;
        float length = relativePos.magnitude;
        if (length > maxLength)
        {
            // 不能超过最大长度
            relativePos *= (maxLength / length);
            costBigWhiteNum = leftBigWhiteNum;
        }
        else if (length < Constant.BIG_WHITE_OBSTACLE_MIN_LENGTH && length > 0)
        {
            // 没超过最大，但是小于最小长度
            float minLength = Mathf.Min(Constant.BIG_WHITE_OBSTACLE_MIN_LENGTH, maxLength);
            // A vector shorter than the minimum is stretched to the minimum, but never past
            // maxLength. A length of 0 skips this branch, which avoids a division by zero.
            relativePos *= (minLength / length);
            costBigWhiteNum = Mathf.CeilToInt(minLength / Constant.PER_BIG_WHITE_OBSTACLE_LENGTH);
        }
        else
        {
            // 算出需要消耗的大白数量（至少需要一个）
            costBigWhiteNum = Mathf.CeilToInt(length / Constant.PER_BIG_WHITE_OBSTACLE_LENGTH);
        }
        // In the last branch a zero-length vector comes back unchanged with a cost of CeilToInt(0)
        // = 0.
        return relativePos;
    }

    ///<summary>
    /// 拖动时移动障碍物或编辑人墙端点，并根据位置是否合法更新状态图片
    ///</summary>
    public void OnDrag(PointerEventData pointerEventData)
    {
        // Turns the mouse movement since the last event from screen pixels into canvas units by
        // dividing by scaleFactor; a 30-pixel move at scale 1.5 moves 20 units.
        float factor = canvas.scaleFactor;
        Vector2 lastPos = transform.localPosition;
        float x = lastPos.x + (Input.mousePosition.x - mousePosition.x) / factor;
        float y = lastPos.y + (Input.mousePosition.y - mousePosition.y) / factor;
        // 限制在社区范围内
        Vector2 bottomLeftPos = CommunitiesPanel.Instance.GetBottomLeftPos();
        Vector2 topRightPos = CommunitiesPanel.Instance.GetTopRightPos();
        // The new position is clamped to the community bounds, pulled in by this margin on every
        // side.
        float modifierMargin = 106f; // 防止超出掩码的范围
        if (x < bottomLeftPos.x + modifierMargin)
        {
            x = bottomLeftPos.x + modifierMargin;
        }
        else if (x > topRightPos.x - modifierMargin)
        {
            x = topRightPos.x - modifierMargin;
        }
        if (y < bottomLeftPos.y + modifierMargin)
        {
            y = bottomLeftPos.y + modifierMargin;
        }
        else if (y > topRightPos.y - modifierMargin)
        {
            y = topRightPos.y - modifierMargin;
        }
        Vector2 correctedPos = new Vector2(x, y);
        // 障碍物的移动/人迹墙的编辑
        if (editMode)
        {
            // In edit mode the panel is not moved directly. The clamped offset instead becomes the
            // movement of the wall end being edited.
            Vector2 relativePos = correctedPos - lastPos;
            ObstacleData obstacleData = obstacle.obstacleData;
            if (Constant.OBSTACLE_TYPE_BIGWHITE == obstacleData.type)
            {
                // 更新点的位置
                CommonGameData gameData = DataBinder.Instance.gameData;
                // 将相对变化量转换为障碍物相对坐标系
                relativePos = Quaternion.Inverse(obstacle.transform.rotation) * relativePos;
                BigWhiteObstacleData bigWhiteObstacleData = obstacleData as BigWhiteObstacleData;
                EdgeCollider2D edgeCollider = obstacle.obstacleCollider as EdgeCollider2D;
                MyBoxCollider2D[] sonCollider2Ds = obstacle.GetComponentsInChildren<MyBoxCollider2D>();
                // 根据大白变化寻找对应的绘制方块
                MyBoxCollider2D sonCollider2D;
                RectTransform rectTrans;
                Vector2 pos1, pos2, lengthVector, originPos;
                int newCostBigNum, changedCostBigNum;
                // 获取可用大白数量（已使用部分要另外加上）
                int leftBigWhiteNum = gameData.leftBigWhiteNum;
                // The cost of an unplaced wall has not yet been taken from leftBigWhiteNum, so it
                // is subtracted here to get the quota that is really free. The cost of a placed
                // wall has already been deducted.
                if (false == bigWhiteObstacleData.used)
                {
                    leftBigWhiteNum -= bigWhiteObstacleData.totalCost;
                }
                if (editFirst)
                {
                    // 调整第一段
                    sonCollider2D = sonCollider2Ds[0];
                    // Point 0 is the head. Dragging it stretches the head segment while point 1
                    // stays fixed.
                    rectTrans = sonCollider2D.rectTransform;
                    pos1 = bigWhiteObstacleData.GetPoint(0) + relativePos;
                    pos2 = bigWhiteObstacleData.GetPoint(1);
                    lengthVector = pos1 - pos2;
                    // 调整长度
                    int oldCostBigNum = bigWhiteObstacleData.GetCost(true);
                    // The segment's own old cost is added back to the quota, because this segment
                    // is being resized, not added.
                    lengthVector = AdjustLengthForBigWhite(lengthVector, leftBigWhiteNum + oldCostBigNum, out newCostBigNum);
                    bigWhiteObstacleData.SetCost(newCostBigNum, true);
                    changedCostBigNum = newCostBigNum - oldCostBigNum;
                    // 更新数据
                    pos1 = pos2 + lengthVector;
                    // pos1 is rebuilt from the fixed point plus the clamped vector, so a clamp
                    // pulls the dragged end back toward point 1.
                    bigWhiteObstacleData.SetPoint(0, pos1);
                    // The head segment's pivot is at the head, so its localPosition follows the
                    // new head. The tail segment keeps its start and is only resized.
                    rectTrans.localPosition = pos1;
                    // Rotating from Vector2.left onto head minus point 1 makes the head segment
                    // run from its pivot back toward point 1.
                    originPos = Vector2.left;
                }
                else
                {
                    int lineCount = bigWhiteObstacleData.GetLineCount();
                    // 调整第n段
                    sonCollider2D = sonCollider2Ds[sonCollider2Ds.Length - 1];
                    rectTrans = sonCollider2D.rectTransform;
                    // The last point moves and the point before it stays fixed; the tail segment's
                    // pivot is on that fixed point.
                    pos1 = bigWhiteObstacleData.GetPoint(lineCount - 1) + relativePos;
                    pos2 = bigWhiteObstacleData.GetPoint(lineCount - 2);
                    lengthVector = pos1 - pos2;
                    // 调整长度
                    int oldCostBigNum = bigWhiteObstacleData.GetCost(false);
                    lengthVector = AdjustLengthForBigWhite(lengthVector, leftBigWhiteNum + oldCostBigNum, out newCostBigNum);
                    bigWhiteObstacleData.SetCost(newCostBigNum, false);
                    changedCostBigNum = newCostBigNum - oldCostBigNum;
                    // 更新数据
                    pos1 = pos2 + lengthVector;
                    bigWhiteObstacleData.SetPoint(lineCount - 1, pos1);
                    originPos = Vector2.right;
                }
                // 更新已被消耗的大白数量
                bigWhiteObstacleData.totalCost += changedCostBigNum;
                // totalCost always follows the change; for example, an old cost of 2 and a new one
                // of 3 add 1. leftBigWhiteNum changes only for a placed wall, because an unplaced
                // wall is charged when it is confirmed.
                if (bigWhiteObstacleData.used)
                {
                    // 如果已经被摆出，那么大白数量会变少
                    gameData.leftBigWhiteNum -= changedCostBigNum;
                }
                // 调整UI
                float length = lengthVector.magnitude;
                float height = bigWhiteObstacleData.height;
                rectTrans.sizeDelta = new Vector2(length, height);
                rectTrans.localRotation = Quaternion.FromToRotation(originPos, lengthVector);
                // 将碰撞体调整成需要的状态
                sonCollider2D.OnSizeUpdate();
                // Only the edited end segment gets a new size and rotation, but the edge collider
                // is rebuilt from all points so that overlap checks see the new shape.
                edgeCollider.SetPoints(bigWhiteObstacleData.GetVector2Points());
                // 让UI黄点移动到中央原位
                Vector2 panelPos = rectTrans.parent.TransformPoint(pos1);
                MovePanelWithObstacleStay(panelPos, false);
            }
        }
        else
        {
            // 摆放新障碍物时
            transform.localPosition = correctedPos;
        }
        // Stored after handling, so the next drag event measures only the movement made since this
        // one.
        mousePosition = Input.mousePosition;
        UpdateStateImage(IsValidPosition());
    }

    // 松开鼠标后
    public void OnEndDrag(PointerEventData pointerEventData)
    {
        UpdateStateImage(IsValidPosition());
    }

    // 更新状态图片
    private void UpdateStateImage(bool valid)
    {
        // 放置合法用状态0，否则用状态1
        if (valid)
        {
            // Loads the sprite from Resources on every call: state0 marks a valid spot and state1
            // an invalid one.
            stateImage.sprite = Resources.Load<Sprite>("Obstacles/state0");
        }
        else
        {
            stateImage.sprite = Resources.Load<Sprite>("Obstacles/state1");
        }
    }

    /// <summary>
    /// Records the starting mouse position that OnDrag measures its first movement from.
    /// </summary>
    public void OnBeginDrag(PointerEventData pointerEventData)
    {
        mousePosition = Input.mousePosition;
    }

    ///<summary>
    /// 根据鼠标和中心连线的夹角确定如何改变障碍物的朝向
    ///</summary>
    public void HandleRotate()
    {
        // Maps the mouse to a world point on the bottom rotate panel's plane and turns both panels
        // so their down direction points at it. A mouse directly to the right of the centre gives
        // a rotation of 90 degrees.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(bottomRotatePanel, Input.mousePosition, canvas.worldCamera, out Vector3 worldMousePos);
        Vector2 lengthVector = worldMousePos - bottomRotatePanel.position;
        Quaternion rotation = Quaternion.FromToRotation(Vector3.down, lengthVector);
        // 如果旋转了角度，那么颜色框和障碍物的朝向同时变化
        bottomRotatePanel.rotation = rotation;
        topRotatePanel.rotation = rotation;
        UpdateStateImage(IsValidPosition());
    }

    // 停止旋转操作时，视图朝向归位，障碍物朝向不变
    public void HandleRotateEnd()
    {
        // When resetAfterRotate is on, the obstacle's world pose is saved, both panels snap back
        // to upright and the pose is restored. The obstacle keeps its new facing while the handles
        // return upright.
        if (false == resetAfterRotate)
        {
            return;
        }
        Transform obstacleTransform = obstacle.transform;
        Vector2 position = obstacleTransform.position;
        Quaternion angle = obstacleTransform.rotation;
        bottomRotatePanel.rotation = Quaternion.identity;
        topRotatePanel.rotation = Quaternion.identity;
        obstacleTransform.position = position;
        obstacleTransform.rotation = angle;
    }

    // 计算障碍物位置是否合法
    private bool IsValidPosition()
    {
        // An empty panel, or an obstacle without a collider, counts as valid.
        if (null == obstacle)
        {
            validPosition = true;
            return true;
        }
        Collider2D obstacleCollider = obstacle.obstacleCollider;
        if (null == obstacleCollider)
        {
            validPosition = true;
            return true;
        }
        // 新建碰撞结果表
        Collider2D[] collider2DResults = new Collider2D[1];
        // One slot is enough, because only whether any overlap exists matters. Any overlap on the
        // filtered layers stores a result and makes the spot invalid.
        int count = obstacleCollider.OverlapCollider(contactFilter2D, collider2DResults);
        // 如果没有，那么合法
        validPosition = 0 == count;
        return validPosition;
    }

    // 不是放置意味着收回障碍物
    public void HandleCancelButton()
    {
        // Withdraws the held obstacle by marking it unused and removing its saved position. A
        // BigWhite wall that had been placed returns its totalCost to leftBigWhiteNum and leaves
        // the game's wall list.
        CommonGameData gameData = DataBinder.Instance.gameData;
        ObstacleData obstacleData = obstacle.obstacleData;
        bool used = obstacleData.used;
        obstacleData.used = false;
        // 解除绑定的位置信息
        obstacleData.pos = null;
        // 如果是人墙，归回大白额度并释放障碍物列表占用
        if (used && Constant.OBSTACLE_TYPE_BIGWHITE == obstacleData.type)
        {
            BigWhiteObstacleData bigWhiteObstacleData = obstacleData as BigWhiteObstacleData;
            gameData.leftBigWhiteNum += bigWhiteObstacleData.totalCost;
            gameData.RemoveBigWhiteObstacleData(bigWhiteObstacleData);
        }
        // 降低障碍物数量
        DataBinder.Instance.NotifyObstacleTipsChanged();
        Hide();
        // 只有之前未放置的可以返回障碍物选择界面
        if (false == used)
        {
            // Only an obstacle that was never placed goes back to the store panel; cancelling a
            // placed one just closes this panel.
            ObstacleStorePanel.Instance.Show(gameData.obstacleDatas);
        }
    }

    // 切换使用普通碰撞器还是边碰撞器
    private void SwitchColliderForLineObstacle(ObstacleView obstacleView, bool useEdgeCollider)
    {
        // 移除小线段的碰撞器
        BoxCollider2D[] boxCollider2Ds = obstacleView.GetComponentsInChildren<BoxCollider2D>(true);
        // Inactive children are included. The per-segment box colliders and the edge collider are
        // always switched to opposite states.
        if (null != boxCollider2Ds && 0 != boxCollider2Ds.Length)
        {
            foreach (BoxCollider2D boxCollider in boxCollider2Ds)
            {
                boxCollider.enabled = !useEdgeCollider;
            }
        }
        // 启用边碰撞器
        obstacleView.obstacleCollider.enabled = useEdgeCollider;
    }

    // 依次摆放障碍物
    public void HandleConfirmButton()
    {
        // This checks the validPosition cached by the last IsValidPosition call rather than
        // testing again.
        if (!validPosition)
        {
            LightPromptPanel.Instance.Show("当前位置无法摆放障碍物", true);
            return;
        }
        CommonGameData gameData = DataBinder.Instance.gameData;
        ObstacleData obstacleData = obstacle.obstacleData;
        int type = obstacleData.type;
        if (Constant.OBSTACLE_TYPE_LINE == type || Constant.OBSTACLE_TYPE_BIGWHITE == type)
        {
            // 只有连续型障碍物，才执行碰撞方式在普通物体碰撞边和移动的边碰撞器间切换
            SwitchColliderForLineObstacle(obstacle, false);
        }
        ObstaclesContainer.Instance.AddObstacle(obstacle.gameObject);
        bool used = obstacleData.used;
        obstacleData.used = true;
        Transform trans = obstacle.transform;
        // The pose is stored as x, y and the Z angle in degrees, packed into a SaveableVector3.
        obstacleData.pos = new SaveableVector3(trans.position.x, trans.position.y, trans.eulerAngles.z);
        // Clearing the field means a later ClearObstacle leaves the placed object alone.
        obstacle = null;
        // 如果是人墙，大白额度实际变成使用了
        if (false == used && Constant.OBSTACLE_TYPE_BIGWHITE == type)
        {
            // The quota is charged only on first placement. A wall that is already placed was
            // charged before, and edits made while it is placed change leftBigWhiteNum directly.
            BigWhiteObstacleData bigWhiteObstacleData = obstacleData as BigWhiteObstacleData;
            gameData.leftBigWhiteNum -= bigWhiteObstacleData.totalCost;
            gameData.AddBigWhiteObstacleData(bigWhiteObstacleData);
        }
        // 提升障碍物数量
        DataBinder.Instance.NotifyObstacleTipsChanged();
        Hide();
        // 只有之前未放置的可以返回障碍物选择界面
        if (false == used)
        {
            // As in cancel, only a newly placed obstacle reopens the store panel.
            ObstacleStorePanel.Instance.Show(gameData.obstacleDatas);
        }
    }

    // 进入编辑人墙界面
    public void HandleEditButton()
    {
        // Only a BigWhite wall has an edit mode; for other types the button does nothing.
        if (Constant.OBSTACLE_TYPE_BIGWHITE != obstacle.obstacleData.type)
        {
            return;
        }
        editMode = true;
        OnEditModeChanged();
    }

    // 返回一般障碍物摆放界面
    public void HandleReturnButton()
    {
        editMode = false;
        OnEditModeChanged();
    }

    // 切换人迹墙的编辑目标
    public void HandleSwitchButton()
    {
        // Flips which end, head or tail, later drags and node edits act on, then recentres the
        // panel on that end.
        if (false == editMode)
        {
            return;
        }
        editFirst = !editFirst;
        OnEditTargetChanged();
    }

    // 为人墙增加节点（和大白消耗）
    public void HandleAddNodeButton()
    {
        ObstacleData obstacleData = obstacle.obstacleData;
        if (Constant.OBSTACLE_TYPE_BIGWHITE != obstacleData.type)
        {
            return;
        }
        // 检查人迹墙是否可以增加节点
        CommonGameData gameData = DataBinder.Instance.gameData;
        BigWhiteObstacleData bigWhiteObstacleData = obstacleData as BigWhiteObstacleData;
        int leftBigWhiteNum = gameData.leftBigWhiteNum;
        if (false == obstacleData.used)
        {
            leftBigWhiteNum -= bigWhiteObstacleData.totalCost;
        }
        // Refuses when the free quota is below GetMinBigWhiteNum(), and the message depends on
        // whether the game is in stage mode.
        if (leftBigWhiteNum < Constant.GetMinBigWhiteNum())
        {
            string promptStr = DataBinder.Instance.gameMode == Constant.GAME_MODE_STAGE ? Constant.TEXT_BIG_WHITE_NOT_ENOUGH2 : Constant.TEXT_BIG_WHITE_NOT_ENOUGH;
            LightPromptPanel.Instance.Show(promptStr, true);
            return;
        }
        // 增加一段距离的点
        float newLength = 100;
        // The new segment is 100 units long unless the quota allows less. For example, if
        // PER_BIG_WHITE_OBSTACLE_LENGTH were 40 and 2 were free, it would be 80 long and cost 2.
        newLength = Mathf.Min(newLength, leftBigWhiteNum * Constant.PER_BIG_WHITE_OBSTACLE_LENGTH);
        int newCostNum = Mathf.CeilToInt(newLength / Constant.PER_BIG_WHITE_OBSTACLE_LENGTH);
        // 变化大白人数量
        bigWhiteObstacleData.totalCost += newCostNum;
        if (obstacleData.used)
        {
            gameData.leftBigWhiteNum -= newCostNum;
        }
        // 获取碰撞体
        EdgeCollider2D edgeCollider = obstacle.obstacleCollider as EdgeCollider2D;
        // 增加视图
        LineObstacleData lineObstacleData = obstacleData as LineObstacleData;
        float height = lineObstacleData.height;
        List<Vector2> points = lineObstacleData.GetVector2Points();
        int pointAmount = points.Count;
        if (editFirst)
        {
            // 角度与原来第一条边相同
            Vector2 headNode = points[0];
            // The new head continues the first edge's direction outward from point 0 by newLength.
            Vector2 lengthVector = headNode - points[1];
            lengthVector.Normalize();
            lengthVector *= newLength;
            Vector2 newNode = headNode + lengthVector;
            // 保存在数据中
            lineObstacleData.InsertPoint(0, newNode);
            // The cost is recorded against the head end. The new segment runs from the new node to
            // the old head and is moved to the front of the children.
            bigWhiteObstacleData.AddCost(newCostNum, true);
            // 只修改第一段边
            AddLineForBigWhiteObstacle(edgeCollider.transform, newNode, headNode, height, true);
        }
        else
        {
            // 角度与原来最后一条边相同
            Vector2 tailNode = points[pointAmount - 1];
            // The new tail continues the last edge's direction beyond the old tail by newLength,
            // and its segment is added after the others.
            Vector2 lengthVector = tailNode - points[pointAmount - 2];
            lengthVector.Normalize();
            lengthVector *= newLength;
            Vector2 newNode = tailNode + lengthVector;
            // 保存在数据中
            lineObstacleData.AddPoint(newNode);
            bigWhiteObstacleData.AddCost(newCostNum, false);
            // 只修改最后一段边
            AddLineForBigWhiteObstacle(edgeCollider.transform, tailNode, newNode, height, false);
        }
        // 修改碰撞边界
        edgeCollider.SetPoints(points);
        // 加入显示
        OnEditTargetChanged();
        UpdateStateImage(IsValidPosition());
    }

    // 为人墙减少节点
    public void HandleDeleteNodeButton()
    {
        ObstacleData obstacleData = obstacle.obstacleData;
        if (Constant.OBSTACLE_TYPE_BIGWHITE != obstacleData.type)
        {
            return;
        }
        // 获取碰撞体
        EdgeCollider2D edgeCollider = obstacle.obstacleCollider as EdgeCollider2D;
        // Child order puts the head segment first and the tail segment last, which is how the
        // segment view to remove is chosen below.
        MyBoxCollider2D[] boxCollider2Ds = obstacle.GetComponentsInChildren<MyBoxCollider2D>();
        MyBoxCollider2D sonCollider2D;
        // 检查人迹墙是否可以减少节点（至少有两个节点）
        LineObstacleData lineObstacleData = obstacleData as LineObstacleData;
        List<Vector2> points = lineObstacleData.GetVector2Points();
        int pointAmount = points.Count;
        // A wall must keep at least two points, which is one segment.
        if (pointAmount <= 2)
        {
            LightPromptPanel.Instance.Show("节点数量无法再减少", true);
            return;
        }
        // 删掉指定节点，重画障碍物
        BigWhiteObstacleData bigWhiteObstacleData = obstacleData as BigWhiteObstacleData;
        int changedCostNum;
        if (editFirst)
        {
            // The end's cost is read before RemoveCost clears it. It is always taken off
            // totalCost, but returned to the free quota only if the wall is placed.
            changedCostNum = bigWhiteObstacleData.GetCost(true);
            bigWhiteObstacleData.RemoveCost(true);
            // 修改数据
            lineObstacleData.RemovePoint(0);
            // 修改碰撞器
            sonCollider2D = boxCollider2Ds[0];
        }
        else
        {
            changedCostNum = bigWhiteObstacleData.GetCost(false);
            bigWhiteObstacleData.RemoveCost(false);
            // 修改数据
            lineObstacleData.RemovePoint(pointAmount - 1);
            // 修改碰撞器
            sonCollider2D = boxCollider2Ds[boxCollider2Ds.Length - 1];
        }
        // 变化大白人数量
        bigWhiteObstacleData.totalCost -= changedCostNum;
        if (bigWhiteObstacleData.used)
        {
            // 如果放下去了，那么大白数量会增多
            DataBinder.Instance.gameData.leftBigWhiteNum += changedCostNum;
        }
        // Removes the head or tail segment view, matching the point that was removed.
        Destroy(sonCollider2D.gameObject);
        // 修改碰撞边界
        edgeCollider.SetPoints(points);
        // 修改显示
        OnEditTargetChanged();
        UpdateStateImage(IsValidPosition());
    }

    // 当人迹墙的边界点改变时，窗口调整至处于编辑点附近
    private void OnEditTargetChanged()
    {
        // For a BigWhite wall the panel moves to the edited end point, and for any other obstacle
        // to its origin; MovePanelWithObstacleStay keeps the obstacle in place either way. The
        // segment root sits on the obstacle root at unit scale, so point coordinates can be
        // converted with the obstacle's transform.
        ObstacleData obstacleData = obstacle.obstacleData;
        if (Constant.OBSTACLE_TYPE_BIGWHITE == obstacleData.type)
        {
            Vector2 targetPos;
            LineObstacleData lineObstacleData = obstacleData as LineObstacleData;
            if (editFirst)
            {
                targetPos = lineObstacleData.GetPoint(0);
            }
            else
            {
                targetPos = lineObstacleData.GetPoint(lineObstacleData.GetLineCount() - 1);
            }
            Vector2 pos = obstacle.transform.TransformPoint(targetPos);
            MovePanelWithObstacleStay(pos, false);
        }
        else
        {
            Vector2 pos = obstacle.transform.TransformPoint(Vector2.zero);
            MovePanelWithObstacleStay(pos, false);
        }
    }

    // 当编辑人迹墙时，锚点发生变化
    private void OnEditModeChanged()
    {
        // Edit mode replaces the placement buttons with the node-editing buttons. Outside edit
        // mode the edit button appears only for a BigWhite wall, which needs a held obstacle. Both
        // branches end by recentring on the edit target.
        if (editMode)
        {
            editButton.SetActive(false);
            confirmButton.SetActive(false);
            cancelButton.SetActive(false);
            rotateButton.SetActive(false);
            addNodeButton.SetActive(true);
            deleteNodeButton.SetActive(true);
            returnButton.SetActive(true);
            switchButton.SetActive(true);
        }
        else
        {
            editButton.SetActive(Constant.OBSTACLE_TYPE_BIGWHITE == obstacle.obstacleData.type);
            confirmButton.SetActive(true);
            cancelButton.SetActive(true);
            rotateButton.SetActive(true);
            addNodeButton.SetActive(false);
            deleteNodeButton.SetActive(false);
            returnButton.SetActive(false);
            switchButton.SetActive(false);
        }
        OnEditTargetChanged();
    }

    // 获取选中的障碍物节点
    public ObstacleView GetSelectedObstacle()
    {
        // Null when nothing is held, including right after a confirm.
        return obstacle;
    }

}
