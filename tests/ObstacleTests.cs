/*
 * Exercises obstacle placement in stage 1 through the console's simulated mouse positions and drag
 * events. The tests cover the obstacle store's listing and counters, dragging a box within the
 * map, refusals on a community or another obstacle, picking up and cancelling placed obstacles,
 * editing the length-limited big-white wall, and how placed walls affect resident movement.
 * StartStageOne signs in and opens stage 1 without starting it, and StoreItems returns the active
 * store entries that the assertions index. Each drag starts at the mouse position set before
 * OnBeginDrag and moves by the difference to the next position. SetObstaclePanel's state sprite
 * shows state0 where a spot is accepted and state1 where it is refused.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ObstacleTests
{
    /// <summary>
    /// The stage is left in its setup phase; tests that need residents press Start themselves.
    /// </summary>
    private static GameSession StartStageOne()
    {
        var game = new GameSession().SignIn();
        game.Do("MainMenu.HandleStageButton", "StageItem.HandleClick");
        return game;
    }

    /// <summary>
    /// Entries are indexed as FindActive returns them: index 0 is the big-white template and later
    /// indices follow the store's listing.
    /// </summary>
    private static List<ObstaclePreviewItem> StoreItems() => Player.FindActive(typeof(ObstaclePreviewItem)).Cast<ObstaclePreviewItem>().ToList();

    [Fact]
    public void TheStoreListsTheBigWhiteTemplateThenUnusedAdAndUsedObstaclesAndRemoveAllTakesThemBack()
    {
        using var game = StartStageOne();
        // Adds one line obstacle directly, and then an ad obstacle whose dialog must be confirmed,
        // so the store holds the template, ad, unused and used entries.
        var line = new LineObstacleData { type = Constant.OBSTACLE_TYPE_LINE, height = 10, first = true, rawPoints = new List<SaveableVector2> { new SaveableVector2(100, 0) } };
        StageData.Instance.AddObstacleData(line, false);
        StageManager.Instance.AddAdObstacleData();
        game.Do("DialogPanel.HandleConfirm");
        var items = StoreItems();
        // The tip reads the big-white length left over its total: 40 of 40 before any wall is
        // placed.
        Assert.Equal("40/40", items[0].tipsText.text);
        Assert.True(items[1].adText.activeInHierarchy);
        Assert.False(items[1].newText.activeInHierarchy);
        Assert.False(items[2].markIcon.activeSelf);
        Assert.True(items[4].newText.activeInHierarchy);
        // The counter reads placed obstacles over the limit. It goes from 0/3 to 1/3 after the
        // single placement below.
        Assert.Equal("0/3", ObstacleStorePanel.Instance.numText.text);

        game.Do("ObstacleStorePanel.HandleClickHide");
        // StageTests.PlaceStoreObstacle places store entry 2 at 424, 350.
        StageTests.PlaceStoreObstacle(game, 2, 424, 350);
        game.Do("GameManager.HandleObstacleButton");
        items = StoreItems();
        Assert.False(items[3].markIcon.activeSelf);
        Assert.True(items[4].setPanel.activeSelf);
        Assert.Equal("1/3", ObstacleStorePanel.Instance.numText.text);

        // Remove-all asks for confirmation. Afterwards no view remains, no entry is marked used
        // and the counter is back to 0/3.
        game.Do("ObstacleStorePanel.HandleRemoveAllButton", "DialogPanel.HandleConfirm");
        Assert.Empty(Player.FindActive(typeof(ObstacleView)));
        Assert.DoesNotContain(StageData.Instance.obstacleDatas, o => o.used);
        Assert.Equal("0/3", ObstacleStorePanel.Instance.numText.text);
    }

    [Fact]
    public void ABoxIsDraggedInsideTheMapRefusedOnACommunityConfirmedCancelledAndTakenBack()
    {
        using var game = StartStageOne();
        game.Do("GameManager.HandleObstacleButton", "ObstaclePreviewItem[1].HandleClickIcon");
        Assert.Equal(Constant.OPERATION_MODE_SET_OBSTACLE, DataBinder.Instance.OperationMode);
        // The drag toward -500, -500 is clamped, so the box stops at 106, 106, its lowest position
        // inside the map.
        game.Do("mouse 960 540", "SetObstaclePanel.OnBeginDrag", "mouse -500 -500", "SetObstaclePanel.OnDrag");
        Assert.Equal(new Vector2(106, 106), (Vector2)SetObstaclePanel.Instance.transform.localPosition);

        // A move of 244, 244 from the centre lands the box on a community. The spot shows as
        // refused, confirming only prints the refusal, and the container stays empty.
        game.Do("mouse 960 540", "SetObstaclePanel.OnBeginDrag", "mouse 1204 784", "SetObstaclePanel.OnDrag", "SetObstaclePanel.OnEndDrag");
        Assert.Equal("Obstacles/state1", SetObstaclePanel.Instance.stateImage.sprite.name);
        game.Do("SetObstaclePanel.HandleConfirmButton");
        Assert.Contains("当前位置无法摆放障碍物", game.Screen());
        Assert.Empty(Player.FindActive(typeof(ObstaclesContainer))[0].GetComponentsInChildren<ObstacleView>());

        // Starting at 350, 350 and moving up 250 puts the box at 350, 600, a free spot.
        game.Do("mouse 350 350", "SetObstaclePanel.OnBeginDrag", "mouse 350 600", "SetObstaclePanel.OnDrag", "SetObstaclePanel.OnEndDrag");
        Assert.Equal("Obstacles/state0", SetObstaclePanel.Instance.stateImage.sprite.name);
        // With the mouse at 600, 600, directly right of the box, rotating stores a 90-degree turn
        // in pos.z, which the assertions below read.
        game.Do("mouse 600 600", "SetObstaclePanel.HandleRotate", "SetObstaclePanel.HandleRotateEnd", "SetObstaclePanel.HandleConfirmButton");
        var placed = Player.FindActive(typeof(ObstacleView)).Cast<ObstacleView>().Single();
        Assert.Same(ObstaclesContainer.Instance.transform, placed.transform.parent);
        Assert.True(placed.obstacleData.used);
        Assert.Equal(350, placed.obstacleData.pos.x, 2);
        Assert.Equal(600, placed.obstacleData.pos.y, 2);
        Assert.Equal(90, placed.obstacleData.pos.z, 2);
        // After a confirmed placement, the store panel opens again.
        Assert.True(ObstacleStorePanel.Instance.IsShown());

        // Dropping a second copy at 350, 620 overlaps the placed box, so it shows as refused.
        // Cancel returns to the store and leaves the first box in place.
        game.Do("ObstaclePreviewItem[1].HandleClickIcon", "mouse 960 540", "SetObstaclePanel.OnBeginDrag", "mouse 350 620", "SetObstaclePanel.OnDrag", "SetObstaclePanel.OnEndDrag");
        Assert.Equal("Obstacles/state1", SetObstaclePanel.Instance.stateImage.sprite.name);
        game.Do("SetObstaclePanel.HandleCancelButton");
        Assert.True(ObstacleStorePanel.Instance.IsShown());
        Assert.Single(Player.FindActive(typeof(ObstacleView)));

        // Clicking a placed view reopens the placement panel. Cancelling there takes the obstacle
        // back: it has no view, is not used and has no position.
        game.Do("ObstacleStorePanel.HandleClickHide", "ObstacleView.HandleClick");
        Assert.True(SetObstaclePanel.Instance.IsShown());
        game.Do("SetObstaclePanel.HandleCancelButton");
        Assert.Empty(Player.FindActive(typeof(ObstacleView)));
        Assert.DoesNotContain(StageData.Instance.obstacleDatas, o => o.used || o.pos != null);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void ALineObstacleIsRefusedOnAnotherObstacle()
    {
        using var game = StartStageOne();
        StageTests.PlaceStoreObstacle(game, 1, 424, 350);
        var line = new LineObstacleData { type = Constant.OBSTACLE_TYPE_LINE, height = 10, rawPoints = new List<SaveableVector2> { new SaveableVector2(100, 0), new SaveableVector2(100, 90) } };
        StageData.Instance.AddObstacleData(line, true);
        // Dragging the line onto 410, 420 overlaps the box placed at 424, 350, so the spot shows
        // as refused.
        game.Do("GameManager.HandleObstacleButton", "ObstaclePreviewItem[1].HandleClickIcon", "mouse 960 540", "SetObstaclePanel.OnBeginDrag", "mouse 410 420", "SetObstaclePanel.OnDrag");
        Assert.Equal("Obstacles/state1", SetObstaclePanel.Instance.stateImage.sprite.name);
        // Moved on to 800, 600, the line is accepted and marked used.
        game.Do("mouse 410 420", "SetObstaclePanel.OnBeginDrag", "mouse 800 600", "SetObstaclePanel.OnDrag", "SetObstaclePanel.HandleConfirmButton");
        Assert.True(line.used);
        var lineView = Player.FindActive(typeof(ObstacleView)).Cast<ObstacleView>().Single(v => v.obstacleData == line);
        // Once placed, the line collides through two enabled child colliders while its own
        // obstacleCollider stays off.
        Assert.Equal(2, lineView.GetComponentsInChildren<BoxCollider2D>().Count(c => c.enabled));
        Assert.False(lineView.obstacleCollider.enabled);
    }

    [Fact]
    public void APlacedWallIsPickedUpAndPutBackInPlace()
    {
        using var game = StartStageOne();
        // The template wall is confirmed at its default spot, then picked up and confirmed again
        // without moving. The next assertion shows it is not refused because of its own earlier
        // position.
        game.Do("GameManager.HandleObstacleButton", "ObstaclePreviewItem[0].HandleClickIcon", "SetObstaclePanel.HandleConfirmButton", "ObstacleStorePanel.HandleClickHide");
        game.Do("ObstacleView.HandleClick", "SetObstaclePanel.HandleConfirmButton");
        Assert.DoesNotContain("当前位置无法摆放障碍物", game.Screen());
        var wall = Player.FindActive(typeof(ObstacleView)).Cast<ObstacleView>().Single();
        Assert.Same(ObstaclesContainer.Instance.transform, wall.transform.parent);
        Assert.False(wall.obstacleCollider.enabled);
    }

    [Fact]
    public void BigWhiteWallsAreEditedWithinTheirLimitsAndKeepTheCountConsistent()
    {
        using var game = StartStageOne();
        var data = StageData.Instance;
        game.Do("GameManager.HandleObstacleButton", "ObstaclePreviewItem[0].HandleClickIcon");
        var wall = (BigWhiteObstacleData)SetObstaclePanel.Instance.GetSelectedObstacle().obstacleData;
        // While the wall is being edited, leftBigWhiteNum is still 40. It drops only on confirm,
        // as the 0 below shows.
        Assert.Equal(40, wall.totalCost);
        Assert.Equal(40, data.leftBigWhiteNum);

        // With all 40 already spent, adding a node is refused. Deleting a node is refused at the
        // minimum node count.
        game.Do("SetObstaclePanel.HandleEditButton", "SetObstaclePanel.HandleAddNodeButton");
        Assert.Contains("白色障碍物剩余长度不够，无法设置新的障碍物", game.Screen());
        game.Do("SetObstaclePanel.HandleDeleteNodeButton");
        Assert.Contains("节点数量无法再减少", game.Screen());

        // the head end is edited first: 200 -> 100 (cost 20); then a node is added at the tail (cost 20)
        var head = SetObstaclePanel.Instance.transform.position;
        game.Do($"mouse {head.x} {head.y}", "SetObstaclePanel.OnBeginDrag", $"mouse {head.x + 100} {head.y}", "SetObstaclePanel.OnDrag");
        // Costs follow length at one unit per five: a length of 200 costs 40, 100 costs 20 and 50
        // costs 10.
        Assert.Equal(20, wall.totalCost);
        Assert.Equal(new[] { 20 }, wall.costs);
        // Switching to the tail end and adding a node creates a second segment costing 20,
        // bringing the total back to 40.
        game.Do("SetObstaclePanel.HandleSwitchButton", "SetObstaclePanel.HandleAddNodeButton");
        Assert.Equal(3, wall.GetLineCount());
        Assert.Equal(new[] { 20, 20 }, wall.costs);
        Assert.Equal(40, wall.totalCost);

        // the tail end cannot be shorter than 50 nor longer than what is left
        var tail = SetObstaclePanel.Instance.transform.position;
        // A 95 drag would leave 5, which is clamped to 50, so the tail costs 10 and the total
        // falls to 30.
        game.Do($"mouse {tail.x} {tail.y}", "SetObstaclePanel.OnBeginDrag", $"mouse {tail.x - 95} {tail.y}", "SetObstaclePanel.OnDrag");
        Assert.Equal(50, (wall.GetPoint(2) - wall.GetPoint(1)).magnitude, 1);
        Assert.Equal(30, wall.totalCost);
        tail = SetObstaclePanel.Instance.transform.position;
        // A 900 drag is capped by the 10 units left: 50 + 50 = 100 long, costing 20, for a total
        // of 40.
        game.Do($"mouse {tail.x} {tail.y}", "SetObstaclePanel.OnBeginDrag", $"mouse {tail.x + 900} {tail.y}", "SetObstaclePanel.OnDrag");
        Assert.Equal(100, (wall.GetPoint(2) - wall.GetPoint(1)).magnitude, 1);
        Assert.Equal(40, wall.totalCost);

        // Return leaves node editing. The whole wall is moved to 960, 800 and confirmed, which
        // spends all 40, so the tip turns red and a new template is refused.
        game.Do("SetObstaclePanel.HandleReturnButton", "mouse 960 540", "SetObstaclePanel.OnBeginDrag", "mouse 960 800", "SetObstaclePanel.OnDrag", "SetObstaclePanel.HandleConfirmButton");
        Assert.Equal(0, data.leftBigWhiteNum);
        Assert.Contains(wall, data.bigWhiteObstacleDatas);
        Assert.Equal("<color=red>0</color>/40", StoreItems()[0].tipsText.text);
        game.Do("ObstaclePreviewItem[0].HandleClickIcon");
        Assert.Contains("白色障碍物剩余长度不够，无法设置新的障碍物", game.Screen());

        // Picking the placed wall up and deleting a node frees 20. Cancelling then frees all 40
        // and drops the wall from bigWhiteObstacleDatas.
        game.Do("ObstacleStorePanel.HandleClickHide", "ObstacleView.HandleClick", "SetObstaclePanel.HandleEditButton", "SetObstaclePanel.HandleDeleteNodeButton");
        Assert.Equal(20, data.leftBigWhiteNum);
        Assert.Equal(20, wall.totalCost);
        game.Do("SetObstaclePanel.HandleCancelButton");
        Assert.Equal(40, data.leftBigWhiteNum);
        Assert.Empty(data.bigWhiteObstacleDatas);

        // an end dragged short with fewer than ten left is held to what is left
        game.Do("GameManager.HandleObstacleButton", "ObstaclePreviewItem[0].HandleClickIcon", "SetObstaclePanel.HandleEditButton");
        wall = (BigWhiteObstacleData)SetObstaclePanel.Instance.GetSelectedObstacle().obstacleData;
        head = SetObstaclePanel.Instance.transform.position;
        game.Do($"mouse {head.x} {head.y}", "SetObstaclePanel.OnBeginDrag", $"mouse {head.x + 200} {head.y}", "SetObstaclePanel.OnDrag");
        game.Do("SetObstaclePanel.HandleSwitchButton", "SetObstaclePanel.HandleAddNodeButton");
        tail = SetObstaclePanel.Instance.transform.position;
        game.Do($"mouse {tail.x} {tail.y}", "SetObstaclePanel.OnBeginDrag", $"mouse {tail.x - 190} {tail.y}", "SetObstaclePanel.OnDrag");
        game.Do("SetObstaclePanel.HandleSwitchButton");
        head = SetObstaclePanel.Instance.transform.position;
        game.Do($"mouse {head.x} {head.y}", "SetObstaclePanel.OnBeginDrag", $"mouse {head.x - 5} {head.y}", "SetObstaclePanel.OnDrag");
        // The total stays 40: a head segment 10 long costs 2, and the tail takes the 38 that are
        // left.
        Assert.Equal(new[] { 2, 38 }, wall.costs);
        Assert.Equal(10, (wall.GetPoint(1) - wall.GetPoint(0)).magnitude, 1);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void BigWhiteWallsHoldNormalResidentsBackButRampagingOnesPassThem()
    {
        using var game = StartStageOne();
        var communities = StageData.Instance.communityDatas;
        // Index 1 is community id 2. It is given only 8 rampaging residents, so it can be compared
        // with community 1's normal ones.
        communities[1].stageNormalNum = 0;
        communities[1].stageRampageNum = 8;
        // a vertical wall just outside each gate: the template's wall points right, a quarter turn points it up
        foreach (var x in new[] { 410, 590 })
        {
            // Takes the template, lifts it to 960, 220 and, with the mouse just to its right,
            // turns it a quarter.
            game.Do("GameManager.HandleObstacleButton", "ObstaclePreviewItem[0].HandleClickIcon", "mouse 960 540", "SetObstaclePanel.OnBeginDrag", "mouse 960 220", "SetObstaclePanel.OnDrag");
            game.Do("mouse 980 220", "SetObstaclePanel.HandleRotate", "SetObstaclePanel.HandleRotateEnd");
            // Moves the wall to x, 250 and confirms it, just outside a gate.
            game.Do("mouse 960 220", "SetObstaclePanel.OnBeginDrag", $"mouse {x} 250", "SetObstaclePanel.OnDrag", "SetObstaclePanel.HandleConfirmButton", "ObstacleStorePanel.HandleClickHide");
            // Refills the length so that the second wall can also be placed.
            StageData.Instance.leftBigWhiteNum = StageData.Instance.bigWhiteNum;
        }
        Assert.Equal(2, Player.FindActive(typeof(ObstacleView)).Count);

        // After 15 seconds, every community 1 resident is still left of the x 410 wall, while at
        // least one community 2 resident is found left of the x 590 wall.
        game.Do("StageManager.HandleStartButton", "wait 15");
        var residents = Player.FindActive(typeof(ResidentIcon)).Cast<ResidentIcon>().ToList();
        Assert.All(residents.Where(r => r.GetCommunityId() == 1), r => Assert.True(r.transform.position.x < 405));
        Assert.Contains(residents, r => r.GetCommunityId() == 2 && r.transform.position.x < 585);
    }
}
