/*
 * Builds the game's prefabs and scene hierarchy in code. Prefabs are created inside
 * Player.BeginAssets/EndAssets brackets and the scene inside BeginScene/EndScene, with Build
 * adding the managers, the map and each full-screen panel in sibling order. Fill reflects over a
 * component's public fields, creating children for unset UI fields and wiring buttons to matching
 * Handle methods, then adds a button for each parameterless Handle method not yet wired.
 * wiredHandlers carries that record across AddButton, BuildSubCmdPanel and Fill, so explicit
 * wiring must happen before that component's Fill.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏场景：Unity场景中的对象与预制体，在代码中搭建（无Unity编辑器时由启动程序使用）
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Passed to Bounds as the wall size across the edge: 8 for community icons and 20 for the
    /// outer map border.
    /// </summary>
    private const float COMMUNITY_WALL_THICKNESS = 8f;
    private const float MAP_WALL_THICKNESS = 20f;
    /// <summary>
    /// Used for both the resident rect and its trigger collider, so the visible size and hit area
    /// match.
    /// </summary>
    private const float RESIDENT_SIZE = 12f;

    // 场景中静态文字（代码只控制显示与否的文字）
    private static readonly Dictionary<string, string> captions = new Dictionary<string, string>
    {
        { "ObstaclePreviewItem.newText", "新" },
        { "ObstaclePreviewItem.adText", "广告" },
        { "EventPanel.tipsText", Constant.TEXT_CLICK_BLANK_CONTINUE },
        { "ResultPanel.tipsText", Constant.TEXT_CLICK_CONTINUE },
        { "BuildHospitalItem.tipsText", "资金不足" },
        { "StageResultPanel.firstImage", "首次通关" },
        { "CommunityInfoPanel.lockdownTipsText", Constant.TEXT_POLICY_PUBLISHED },
        { "CommunityInfoPanel.unlockdownTipsText", Constant.TEXT_POLICY_PUBLISHED },
    };

    // 可由场景自动生成子节点的字段类型
    private static readonly HashSet<Type> fillTypes = new HashSet<Type>
    {
        typeof(Text), typeof(Image), typeof(Toggle), typeof(ToggleGroup), typeof(ScrollRect), typeof(CanvasGroup), typeof(ArtFont), typeof(UIMouseHandler),
    };

    /// <summary>
    /// Holds the (target component, method name) pairs already wired to a button. Fill's second
    /// pass skips these so a handler gets no extra generated button, and Build clears the set
    /// before rebuilding.
    /// </summary>
    private static readonly HashSet<(Component, string)> wiredHandlers = new HashSet<(Component, string)>();

    public static void Build()
    {
        // 项目设置：C#碰撞算法，居民不与小区层碰撞
        PhysicsConfig.useNativeCollision = false;
        // CommunityIconPrefab and ResidentPrefab place their objects on exactly these two layers.
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer(Constant.LAYER_RESIDENT), LayerMask.NameToLayer(Constant.LAYER_COMMUNITY));
        wiredHandlers.Clear();

        Player.BeginAssets();
        GameObject boxObstaclePrefab = Item<Image>("BoxObstacle").gameObject;
        GameObject lineObstaclePrefab = Item<Image>("LineObstacle").gameObject;
        GameObject bigWhiteObstaclePrefab = Item<BigWhiteObstacle>("BigWhiteObstacle").gameObject;
        // The same three prefab objects are registered under these paths and also assigned
        // directly to SetObstaclePanel in BuildMap.
        Player.RegisterResource("Obstacles/BoxObstacle", boxObstaclePrefab);
        Player.RegisterResource("Obstacles/LineObstacle", lineObstaclePrefab);
        Player.RegisterResource("Obstacles/BigWhiteObstacle", bigWhiteObstaclePrefab);
        ObstaclePreviewItem obstaclePreviewItem = Item<ObstaclePreviewItem>("ObstaclePreviewItem");
        // Item has already run Fill, so iconContainer, newText and adText exist by now and can be
        // resized or reparented.
        obstaclePreviewItem.iconContainer.sizeDelta = new Vector2(150, 150);
        // 新获得、广告标记显示在角标上
        obstaclePreviewItem.newText.transform.SetParent(obstaclePreviewItem.markIcon.transform, false);
        obstaclePreviewItem.adText.transform.SetParent(obstaclePreviewItem.markIcon.transform, false);
        Player.EndAssets();

        Player.BeginScene();
        // This GameManager is the listener target for the next-day and sub-command buttons.
        GameManager gameManager = New("GameManager").AddComponent<GameManager>();
        New("StageManager").AddComponent<StageManager>();

        GameObject canvasObject = New("Canvas");
        RectTransform canvasTransform = (RectTransform)canvasObject.transform;
        // A zero pivot and a screen-sized rect put the canvas origin at the bottom-left corner.
        // For example, on a 1920x1080 screen the rect spans (0,0) to (1920,1080).
        canvasTransform.pivot = Vector2.zero;
        canvasTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
        Canvas canvas = canvasObject.AddComponent<Canvas>();

        // The map is created before GameUI and the panels, so in uGUI sibling order it draws
        // beneath them.
        BuildMap(canvas, boxObstaclePrefab, lineObstaclePrefab, bigWhiteObstaclePrefab);

        GameUI gameUI = Child(canvasTransform, "GameUI").AddComponent<GameUI>();
        // These are wired before Fill(gameUI), so Fill finds subCmdPanel already set and
        // HandleSubCmdButton already recorded, and creates neither again.
        BuildSubCmdPanel(gameUI, gameManager);
        AddButton(Child(gameUI.transform, "nextDayButton"), gameManager, "HandleNextDayButton");
        Fill(gameUI);
        // Panels are added in draw order, so later ones, ending with UserPolicyPanel, render above
        // earlier ones.
        FullScreen<EpidemicExpressPanel>(canvasTransform);
        FullScreen<StreamModeUI>(canvasTransform);
        FullScreen<MainMenu>(canvasTransform);
        FullScreen<EditorDebug>(canvasTransform);

        FullScreen<ChooseDifficultyPanel>(canvasTransform, p =>
        {
            // Prefab fields must be set in setUp, because Fill never creates GameObject fields
            // whose names end in Prefab, and setUp runs before Fill.
            p.difficultyItemPrefab = Asset<DifficultyItem>("DifficultyItem");
            p.difficultyInfoItemPrefab = Asset<DifficultyInfoItem>("DifficultyInfoItem");
        });
        FullScreen<ChooseRolePanel>(canvasTransform, p =>
        {
            p.roleItemPrefab = Asset<RoleItem>("RoleItem");
            p.skillItemPrefab = Asset<SkillItem>("SkillItem");
        });
        FullScreen<ChooseStagePanel>(canvasTransform, p => p.stageItemPrefab = Asset<StageItem>("StageItem"));
        CommunityInfoPanel communityInfoPanel = FullScreen<CommunityInfoPanel>(canvasTransform, p => p.historyPolicyItemPrefab = Asset<HistoryPolicyItem>("HistoryPolicyItem"));
        // 封控、解封的提示文字位于各自按钮中
        communityInfoPanel.lockdownTipsText.transform.SetParent(communityInfoPanel.lockdownButton.transform, false);
        communityInfoPanel.unlockdownTipsText.transform.SetParent(communityInfoPanel.unlockdownButton.transform, false);
        HospitalPanel hospitalPanel = FullScreen<HospitalPanel>(canvasTransform, p => p.hospitalItemPrefab = Asset<HospitalInfoItem>("HospitalInfoItem"));
        // 剩余建造天数显示在建造进度图中
        hospitalPanel.buildLeftDayText.transform.SetParent(hospitalPanel.buildCdImage.transform, false);
        FullScreen<BuildHospitalPanel>(canvasTransform, p => p.buildHospitalItemPrefab = Asset<BuildHospitalItem>("BuildHospitalItem"));
        FullScreen<EpidemicInfoPanel>(canvasTransform);
        FullScreen<EpidemicDistributionPanel>(canvasTransform, p => p.distributionItemPrefab = Asset<EpidemicDistributionItem>("EpidemicDistributionItem"));
        FullScreen<EventPanel>(canvasTransform);
        FullScreen<NextDayAnimation>(canvasTransform);
        FullScreen<ReachResultAnimation>(canvasTransform);
        ResultPanel resultPanel = FullScreen<ResultPanel>(canvasTransform, p =>
        {
            p.conditionItemPrefab = Asset<ResultConditionItem>("ResultConditionItem");
            // The CanvasGroup is added after Item built the prefab, so the condition item prefab
            // carries one.
            p.conditionItemPrefab.AddComponent<CanvasGroup>();
        });
        // 统计数据位于统计面板中
        foreach (var field in typeof(ResultPanel).GetFields())
        {
            // Every Text field except tipsText was created by Fill under the panel root and is
            // moved under statPanels, including any Text field added to ResultPanel later.
            if (field.FieldType == typeof(Text) && field.Name != "tipsText")
            {
                ((Text)field.GetValue(resultPanel)).transform.SetParent(resultPanel.statPanels.transform, false);
            }
        }
        FullScreen<StageResultPanel>(canvasTransform);
        // The store's obstacle prefab is the preview item asset built in the asset section above.
        FullScreen<ObstacleStorePanel>(canvasTransform, p => p.obstaclePrefab = obstaclePreviewItem.gameObject);
        DialogPanel dialogPanel = FullScreen<DialogPanel>(canvasTransform);
        // Reparenting happens after FullScreen's Fill created both skipText and skipToggle.
        dialogPanel.skipText.transform.SetParent(dialogPanel.skipToggle.transform, false);
        FullScreen<TipsPanel>(canvasTransform);
        FullScreen<LightPromptPanel>(canvasTransform);
        FullScreen<UserPolicyPanel>(canvasTransform);
        Player.EndScene();
    }

    // 地图：小区、障碍物、居民与障碍物摆放界面处于同一坐标系（原点为地图左下角）
    private static void BuildMap(Canvas canvas, GameObject boxObstaclePrefab, GameObject lineObstaclePrefab, GameObject bigWhiteObstaclePrefab)
    {
        // CommunitiesPanel stretches over the canvas, its translate child is a screen-sized rect
        // at the canvas origin, and scale stretches over translate. As a result, communities,
        // obstacles, residents and the placement panel all measure from one bottom-left origin.
        GameObject panelObject = Child(canvas.transform, "CommunitiesPanel");
        Stretch(panelObject.transform, Vector2.zero);
        CommunitiesPanel communitiesPanel = panelObject.AddComponent<CommunitiesPanel>();
        communitiesPanel.canvas = canvas;
        communitiesPanel.translateRectTransform = Origin(Child(panelObject.transform, "translate"));
        communitiesPanel.translateRectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
        RectTransform scale = (RectTransform)Child(communitiesPanel.translateRectTransform, "scale").transform;
        Stretch(scale, Vector2.zero);
        communitiesPanel.scaleRectTransform = scale;
        // The outer walls sit inside the scale rect and are 20 units thick.
        communitiesPanel.boxBounds = Bounds(Child(scale, "bounds").transform, MAP_WALL_THICKNESS);
        communitiesPanel.communitiesContainer = Origin(Child(scale, "communities"));
        communitiesPanel.communityIconPrefab = CommunityIconPrefab();
        communitiesPanel.residentPreviewPrefab = Asset<ResidentPreviewItem>("ResidentPreviewItem");

        Origin(Child(scale, "obstacles")).gameObject.AddComponent<ObstaclesContainer>();

        GameObject residentsObject = Child(scale, "residents");
        Origin(residentsObject);
        ResidentsPanel residentsPanel = residentsObject.AddComponent<ResidentsPanel>();
        // The resident prefabs are built inside an asset bracket even though BuildMap runs within
        // Build's scene bracket.
        Player.BeginAssets();
        // A null wrapper yields a plain ResidentIcon. The other three add a wrapper pointing at
        // the same icon, and the two stage prefabs differ only in name.
        residentsPanel.residentPrefab = ResidentPrefab("Resident", null);
        residentsPanel.resident2Prefab = ResidentPrefab("Resident2", typeof(ResidentIcon2));
        residentsPanel.stageResidentPrefab = ResidentPrefab("StageResident", typeof(StageResidentIcon));
        residentsPanel.stageMicroResidentPrefab = ResidentPrefab("StageMicroResident", typeof(StageResidentIcon));
        Player.EndAssets();

        GameObject setObstacleObject = Child(scale, "SetObstaclePanel");
        Origin(setObstacleObject);
        SetObstaclePanel setObstaclePanel = setObstacleObject.AddComponent<SetObstaclePanel>();
        setObstaclePanel.canvas = canvas;
        // The rotate panels and their children are set before Fill, so Fill leaves them. AddButton
        // records HandleRotate, so no extra button is generated for it.
        setObstaclePanel.bottomRotatePanel = (RectTransform)Child(setObstacleObject.transform, "bottomRotatePanel").transform;
        setObstaclePanel.obstaclePanel = Child(setObstaclePanel.bottomRotatePanel, "obstaclePanel").transform;
        setObstaclePanel.stateImage = Child(setObstaclePanel.bottomRotatePanel, "stateImage").AddComponent<Image>();
        setObstaclePanel.topRotatePanel = (RectTransform)Child(setObstacleObject.transform, "topRotatePanel").transform;
        setObstaclePanel.rotateButton = Child(setObstaclePanel.topRotatePanel, "rotateButton");
        AddButton(setObstaclePanel.rotateButton, setObstaclePanel, "HandleRotate");
        setObstaclePanel.boxObstaclePrefab = boxObstaclePrefab;
        setObstaclePanel.lineObstaclePrefab = lineObstaclePrefab;
        setObstaclePanel.bigWhiteObstaclePrefab = bigWhiteObstaclePrefab;
        setObstaclePanel.obstacleViewPrefab = Asset<ObstacleView>("ObstacleView");
        Fill(setObstaclePanel);
    }

    private static void BuildSubCmdPanel(GameUI gameUI, GameManager gameManager)
    {
        gameUI.subCmdPanel = Child(gameUI.transform, "subCmdPanel");
        Transform subCmdPanel = gameUI.subCmdPanel.transform;
        // Each name serves as both the child's name and the GameManager method. For example, the
        // HandleLockdownAllButton child calls gameManager.HandleLockdownAllButton and then gets a
        // second persistent listener for gameUI.HandleSubCmdButton.
        foreach (var handler in new[] { "HandleLockdownAllButton", "HandleUnlockdownAllButton", "HandleAcidTestAllButton", "HandleQuarantineAllButton", "HandleObstacleButton", "HandleBuildHospitalButton" })
        {
            Button button = AddButton(Child(subCmdPanel, handler), gameManager, handler);
            button.onClick.AddPersistentListener(gameUI, "HandleSubCmdButton");
        }
        // This pair is recorded by hand because the listener was not added through AddButton.
        // Without it, Fill(gameUI) would generate a separate button if HandleSubCmdButton is
        // public and parameterless.
        wiredHandlers.Add((gameUI, "HandleSubCmdButton"));
        GameObject grantButton = Child(subCmdPanel, "grantButton");
        // The grant button gets an Image and a UIMouseHandler but no Button component, so it has
        // no onClick listeners.
        grantButton.AddComponent<Image>();
        gameUI.grantButtonMouseHandler = grantButton.AddComponent<UIMouseHandler>();
        gameUI.grantButtonHighlight = Child(grantButton.transform, "grantButtonHighlight");
    }

    private static GameObject CommunityIconPrefab()
    {
        Player.BeginAssets();
        GameObject iconObject = New("CommunityIcon");
        // This is the community layer, which Build set to ignore collisions with the resident
        // layer.
        iconObject.layer = LayerMask.NameToLayer(Constant.LAYER_COMMUNITY);
        CommunityIcon communityIcon = iconObject.AddComponent<CommunityIcon>();
        communityIcon.rectTransform = (RectTransform)iconObject.transform;
        communityIcon.bc = iconObject.AddComponent<BoxCollider2D>();
        communityIcon.stateImage = Child(iconObject.transform, "stateImage").AddComponent<Image>();
        communityIcon.boxBounds = Bounds(Child(iconObject.transform, "walls").transform, COMMUNITY_WALL_THICKNESS);
        // Wall adds an Image to each wall, so these lookups return the wall's own image.
        communityIcon.topWallImage = communityIcon.boxBounds.topCollider.GetComponent<Image>();
        communityIcon.bottomWallImage = communityIcon.boxBounds.bottomCollider.GetComponent<Image>();
        communityIcon.leftWallImage = communityIcon.boxBounds.leftCollider.GetComponent<Image>();
        communityIcon.rightWallImage = communityIcon.boxBounds.rightCollider.GetComponent<Image>();
        // Fill runs last, so it creates only the fields not assigned above.
        Fill(communityIcon);
        Player.EndAssets();
        return iconObject;
    }

    // 沿父节点四边拉伸的墙（在父节点范围内侧）
    private static BoxBounds Bounds(Transform boundsTransform, float thickness)
    {
        // The bounds rect fills its parent with a centered pivot. Each wall is anchored to one
        // edge and spans that edge's full length.
        Stretch(boundsTransform, new Vector2(0.5f, 0.5f));
        BoxBounds boxBounds = boundsTransform.gameObject.AddComponent<BoxBounds>();
        // Top wall at thickness 20: anchors (0,1)-(1,1) with sizeDelta (0,20) give a full-width
        // strip 20 high. Its pivot (0.5,1) keeps its top on the parent's top edge, so it extends
        // inward.
        boxBounds.topCollider = Wall(boundsTransform, "top", new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, thickness), Constant.TAG_HORIZONTAL_OBSTACLE);
        boxBounds.bottomCollider = Wall(boundsTransform, "bottom", new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, thickness), Constant.TAG_HORIZONTAL_OBSTACLE);
        // Left and right walls are tagged vertical, and top and bottom are tagged horizontal.
        boxBounds.leftCollider = Wall(boundsTransform, "left", new Vector2(0, 0), new Vector2(0, 1), new Vector2(thickness, 0), Constant.TAG_VERTICAL_OBSTACLE);
        boxBounds.rightCollider = Wall(boundsTransform, "right", new Vector2(1, 0), new Vector2(1, 1), new Vector2(thickness, 0), Constant.TAG_VERTICAL_OBSTACLE);
        return boxBounds;
    }

    private static MyBoxCollider2D Wall(Transform parent, string name, Vector2 anchorMin, Vector2 anchorMax, Vector2 sizeDelta, string tag)
    {
        GameObject wall = Child(parent, name);
        RectTransform rt = (RectTransform)wall.transform;
        rt.anchorMin = anchorMin;
        rt.anchorMax = anchorMax;
        // The pivot sits on the anchored edge along the axis where both anchors match, and at 0.5
        // along the stretched axis. For example, left (0,0)-(0,1) gets pivot (0,0.5), so at zero
        // position the wall grows inward from that edge.
        rt.pivot = new Vector2(anchorMin.x == anchorMax.x ? anchorMin.x : 0.5f, anchorMin.y == anchorMax.y ? anchorMin.y : 0.5f);
        rt.sizeDelta = sizeDelta;
        rt.anchoredPosition = Vector2.zero;
        wall.tag = tag;
        wall.layer = LayerMask.NameToLayer(Constant.LAYER_OBSTACLE);
        wall.AddComponent<Image>();
        wall.AddComponent<BoxCollider2D>();
        // Both the Unity BoxCollider2D and MyBoxCollider2D are added, and BoxBounds stores the
        // MyBoxCollider2D.
        return wall.AddComponent<MyBoxCollider2D>();
    }

    private static GameObject ResidentPrefab(string name, Type wrapper)
    {
        GameObject residentObject = New(name);
        ((RectTransform)residentObject.transform).sizeDelta = new Vector2(RESIDENT_SIZE, RESIDENT_SIZE);
        residentObject.tag = Constant.TAG_RESIDENT;
        residentObject.layer = LayerMask.NameToLayer(Constant.LAYER_RESIDENT);
        ResidentIcon residentIcon = residentObject.AddComponent<ResidentIcon>();
        residentIcon.iconImage = residentObject.AddComponent<Image>();
        residentIcon.rb = residentObject.AddComponent<Rigidbody2D>();
        BoxCollider2D collider = residentObject.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(RESIDENT_SIZE, RESIDENT_SIZE);
        // A trigger collider the same 12x12 size as the rect.
        collider.isTrigger = true;
        residentIcon.cl = collider;
        if (wrapper != null)
        {
            // The wrapper type must have a public field named residentIcon, which is set to the
            // icon on the same object.
            wrapper.GetField("residentIcon").SetValue(residentObject.AddComponent(wrapper), residentIcon);
        }
        return residentObject;
    }

    // 全屏界面
    private static T FullScreen<T>(Transform canvas, Action<T> setUp = null) where T : Component
    {
        // The child is named after the panel type, for example StageResultPanel.
        GameObject screenObject = Child(canvas, typeof(T).Name);
        Stretch(screenObject.transform, new Vector2(0.5f, 0.5f));
        T component = screenObject.AddComponent<T>();
        // setUp runs before Fill, so fields it assigns count as already set and are not
        // regenerated.
        setUp?.Invoke(component);
        Fill(component);
        return component;
    }

    // 预制体
    private static GameObject Asset<T>(string name) where T : Component
    {
        return Item<T>(name).gameObject;
    }

    private static T Item<T>(string name) where T : Component
    {
        // Fill runs inside the asset bracket, so the generated children are built as part of the
        // asset.
        Player.BeginAssets();
        T component = New(name).AddComponent<T>();
        Fill(component);
        Player.EndAssets();
        return component;
    }

    private static GameObject New(string name)
    {
        return new GameObject(name);
    }

    private static GameObject Child(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        return child;
    }

    private static RectTransform Origin(GameObject gameObject)
    {
        // Creates a zero-size rect anchored and pivoted at the parent's bottom-left, so children
        // placed inside it measure from that corner.
        RectTransform rt = (RectTransform)gameObject.transform;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.zero;
        rt.pivot = Vector2.zero;
        rt.sizeDelta = Vector2.zero;
        rt.anchoredPosition = Vector2.zero;
        return rt;
    }

    private static void Stretch(Transform transform, Vector2 pivot)
    {
        // Anchors from zero to one with a zero sizeDelta make the rect exactly match its parent.
        RectTransform rt = (RectTransform)transform;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.pivot = pivot;
        rt.sizeDelta = Vector2.zero;
        rt.anchoredPosition = Vector2.zero;
    }

    private static Button AddButton(GameObject buttonObject, Component target, string handler)
    {
        buttonObject.AddComponent<Image>();
        Button button = buttonObject.AddComponent<Button>();
        // A null handler, which FindHandler returns when nothing matches, leaves the button with
        // no listener and records nothing.
        if (handler != null)
        {
            button.onClick.AddPersistentListener(target, handler);
            wiredHandlers.Add((target, handler));
        }
        return button;
    }

    // 处理点击的方法：字段名对应的Handle方法
    private static string FindHandler(Component component, string fieldName)
    {
        // A field named exactly button maps to HandleClick without checking that the method
        // exists.
        if (fieldName == "button")
        {
            return "HandleClick";
        }
        // For example, field lockdownButton tries HandleLockdownButton and then HandleLockdown,
        // with every "Button" removed. Only public parameterless methods match.
        string name = char.ToUpper(fieldName[0]) + fieldName.Substring(1);
        foreach (var candidate in new[] { "Handle" + name, "Handle" + name.Replace("Button", "") })
        {
            if (component.GetType().GetMethod(candidate, Type.EmptyTypes) != null)
            {
                return candidate;
            }
        }
        return null;
    }

    /// <summary>
    /// 为组件未设置的界面字段生成子节点；按钮连到对应的Handle方法，其余Handle方法各生成一个按钮
    /// </summary>
    private static void Fill(Component component)
    {
        Type type = component.GetType();
        foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            // Fields already holding a live Unity object are kept. Unity's overloaded != treats
            // destroyed objects as null, so those fields are filled again.
            if (field.GetValue(component) is UnityEngine.Object current && current != null)
            {
                continue;
            }
            Type fieldType = field.FieldType;
            object value;
            // GameObject fields ending in Prefab are left for setUp to assign.
            if (fieldType == typeof(GameObject) && !field.Name.EndsWith("Prefab"))
            {
                GameObject child = Child(component.transform, field.Name);
                // A GameObject field named ...Button gets an Image and a Button. Other GameObject
                // fields may get a caption Text keyed by TypeName.fieldName.
                if (field.Name.EndsWith("Button"))
                {
                    AddButton(child, component, FindHandler(component, field.Name));
                }
                else if (captions.TryGetValue(type.Name + "." + field.Name, out string caption))
                {
                    child.AddComponent<Text>().text = caption;
                }
                value = child;
            }
            else if (fieldType == typeof(Transform) || fieldType == typeof(RectTransform))
            {
                value = Child(component.transform, field.Name).transform;
            }
            else if (fieldType == typeof(Button))
            {
                value = AddButton(Child(component.transform, field.Name), component, FindHandler(component, field.Name));
            }
            else if (fillTypes.Contains(fieldType))
            {
                Component child = Child(component.transform, field.Name).AddComponent(fieldType);
                // A Toggle is wired automatically to the owner's OnToggleValueChanged when the
                // owner type has a method by that name.
                if (child is Toggle toggle && type.GetMethod("OnToggleValueChanged") != null)
                {
                    toggle.onValueChanged.AddPersistentListener(component, "OnToggleValueChanged");
                }
                if (child is Text text && captions.TryGetValue(type.Name + "." + field.Name, out string caption))
                {
                    text.text = caption;
                }
                value = child;
            }
            else
            {
                // Fields of any other type are left unchanged.
                continue;
            }
            field.SetValue(component, value);
        }
        // This runs after the field loop, so handlers wired through button fields are already
        // recorded. For example, in StageResultPanel, nextButton wires HandleNextButton, while
        // HandleRetryButton and HandleReturnButton have no field and each get a child button named
        // after the method.
        foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
        {
            if (method.Name.StartsWith("Handle") && method.GetParameters().Length == 0 && !wiredHandlers.Contains((component, method.Name)))
            {
                AddButton(Child(component.transform, method.Name), component, method.Name);
            }
        }
    }
}
