/*
 * Draws one community on the map: its size, placement, state colour, lock indicator, walls and
 * gates, and resident previews. UpdateData must run first because it stores the CommunityData and
 * prefab that the other methods read. After that it builds every view from that data.
 * CommunitiesPanel calls UpdateState, UpdateLockStateView, UpdateGatesView and
 * ShowResidentPreviews again when DataBinder reports changes, and calls Clear before destroying
 * the icon.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CommunityIcon : MonoBehaviour
{
    private static Color RED = new Color(241f / 255, 12f / 255, 14f / 255);
    private static Color YELLOW = new Color(241f / 255, 205f / 255, 12f / 255);
    private static Color GREEN = new Color(12f / 255, 241f / 255, 29f / 255);
    private static Color LOCKED_GATE = new Color(172f / 255, 51f / 255, 193f / 255);
    private static Color WALL = new Color(128f / 255, 128f / 255, 128f / 255);

    public Text nameText;
    public Image stateImage;
    public GameObject netImage;
    public Image lockImage;
    public Image unlockImage;
    public RectTransform rectTransform;
    public BoxCollider2D bc;
    public BoxBounds boxBounds;
    public Image topWallImage;
    public Image bottomWallImage;
    public Image leftWallImage;
    public Image rightWallImage;
    public Transform residentPreviewList;

    private GameObject residentPreviewPrefab;
    private CommunityData data;

    public void UpdateData(CommunityData data, float x, float y, GameObject residentPreviewPrefab)
    {
        this.data = data;
        nameText.text = data.cname;
        int totalNum = data.totalNum;
        float size = Constant.COMMUNITY_SIZE_UNIT;
        // Communities above 1000 residents grow by one unit per 100 extra. For example, 1500
        // residents gives COMMUNITY_SIZE_UNIT + 5.
        if (totalNum > 1000)
        {
            size += (totalNum - 1000) / 100f;
        }
        rectTransform.sizeDelta = new Vector2(size, size);
        // Half of the space left in the district cell, so a random offset keeps the icon inside
        // its cell.
        float posShakeRange = (Constant.COMMUNITY_DISTRICT_SIZE - size) / 2;
        float itemPosShake_X = Random.Range(-posShakeRange, posShakeRange);
        float itemPosShake_Y = Random.Range(-posShakeRange, posShakeRange);
        // Stage mode replays the offsets stored in the data. Other modes roll new offsets and
        // write them back, truncated to whole numbers.
        if (DataBinder.Instance.gameMode == Constant.GAME_MODE_STAGE)
        {
            itemPosShake_X = data.diffX;
            itemPosShake_Y = data.diffY;
        } else
        {
            itemPosShake_X = Random.Range(-posShakeRange, posShakeRange);
            itemPosShake_Y = Random.Range(-posShakeRange, posShakeRange);
            data.diffX = (int)itemPosShake_X;
            data.diffY = (int)itemPosShake_Y;
        }
        transform.localPosition = new Vector2(x + itemPosShake_X, y + itemPosShake_Y);
        // The collider matches the visual size so that physics contact follows the drawn square.
        bc.size = new Vector2(size, size);
        UpdateState();
        UpdateLockStateView();
        boxBounds.OnSizeUpdate();
        InitGates();
        UpdateGatesView();
        this.residentPreviewPrefab = residentPreviewPrefab;
        UpdateResidentPreviews();
    }

    private void InitGates()
    {
        int gates = data.gates;
        // Gates are bit flags: 1 top, 2 bottom, 4 left, 8 right. For example, gates = 5 means a
        // gate on the top and on the left.
        bool gateTop = (gates & 1) > 0;
        bool gateBottom = (gates & 2) > 0;
        bool gateLeft = (gates & 4) > 0;
        bool gateRight = (gates & 8) > 0;
        topWallImage.color = gateTop ? LOCKED_GATE : WALL;
        bottomWallImage.color = gateBottom ? LOCKED_GATE : WALL;
        leftWallImage.color = gateLeft ? LOCKED_GATE : WALL;
        rightWallImage.color = gateRight ? LOCKED_GATE : WALL;

        if (gateTop)
        {
            // Gate sides use weak-obstacle colliders. The other walls keep whatever setup their
            // colliders already have.
            boxBounds.topCollider.SetAsWeakObstacle();
        }
        if (gateBottom)
        {
            boxBounds.bottomCollider.SetAsWeakObstacle();
        }
        if (gateLeft)
        {
            boxBounds.leftCollider.SetAsWeakObstacle();
        }
        if (gateRight)
        {
            boxBounds.rightCollider.SetAsWeakObstacle();
        }
    }

    public void UpdateGatesView()
    {
        // In lockdown every wall and collider is active, so the gate sides show in the locked-gate
        // colour from InitGates. Otherwise the walls and colliders on gate sides are hidden, which
        // leaves those sides open.
        if (data.InLockdown())
        {
            topWallImage.gameObject.SetActive(true);
            bottomWallImage.gameObject.SetActive(true);
            leftWallImage.gameObject.SetActive(true);
            rightWallImage.gameObject.SetActive(true);
            boxBounds.ShowOrHideColliders(true, true, true, true);
        } else
        {
            int gates = data.gates;
            bool gateTop = (gates & 1) > 0;
            bool gateBottom = (gates & 2) > 0;
            bool gateLeft = (gates & 4) > 0;
            bool gateRight = (gates & 8) > 0;
            topWallImage.gameObject.SetActive(!gateTop);
            bottomWallImage.gameObject.SetActive(!gateBottom);
            leftWallImage.gameObject.SetActive(!gateLeft);
            rightWallImage.gameObject.SetActive(!gateRight);
            boxBounds.ShowOrHideColliders(!gateTop, !gateBottom, !gateLeft, !gateRight);
        }
    }

    public void UpdateState()
    {
        if (DataBinder.Instance.GameMode != Constant.GAME_MODE_NORMAL)
        {
            Color[] colors = Constant.COMMUNITY_COLORS;
            // Outside normal game mode the colour cycles through a palette by id. Id 1 takes
            // colors[0], and ids wrap around once they pass the palette length.
            stateImage.color = colors[(data.id - 1) % colors.Length];
        }
        else
        {
            // Green means no positive or found asymptomatic residents. Red means some still need
            // quarantine. Yellow covers cases that are known but need no quarantine.
            if (data.positiveNum + data.foundAsymptomaticNum <= 0)
            {
                stateImage.color = GREEN;
            }
            else if (data.GetNeedQuarantineNum() > 0)
            {
                stateImage.color = RED;
            }
            else
            {
                stateImage.color = YELLOW;
            }
        }
    }

    private void ClearLockStateView()
    {
        // Stops any running fade and restores full alpha. A looping fade can stop part-way, and
        // the next state would otherwise inherit a half-transparent icon.
        lockImage.DOKill();
        unlockImage.DOKill();
        Color lockImgColor = lockImage.color;
        lockImgColor.a = 1f;
        lockImage.color = lockImgColor;
        lockImgColor = unlockImage.color;
        lockImgColor.a = 1f;
        unlockImage.color = lockImgColor;
    }
    public void UpdateLockStateView()
    {
        ClearLockStateView();
        switch (data.lockState)
        {
            case CommunityData.LockState.LOCKING:
                netImage.SetActive(false);
                lockImage.gameObject.SetActive(true);
                unlockImage.gameObject.SetActive(false);
                // Fades to transparent over 0.8 s and back, forever (-1 loops), until
                // ClearLockStateView kills the tween.
                lockImage.DOFade(0f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
                break;
            case CommunityData.LockState.LOCKED:
                netImage.SetActive(true);
                lockImage.gameObject.SetActive(true);
                unlockImage.gameObject.SetActive(false);
                break;
            case CommunityData.LockState.UNLOCKING:
                netImage.SetActive(true);
                lockImage.gameObject.SetActive(false);
                unlockImage.gameObject.SetActive(true);
                unlockImage.DOFade(0f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
                break;
            default:
                netImage.SetActive(false);
                lockImage.gameObject.SetActive(false);
                unlockImage.gameObject.SetActive(false);
                break;
        }
    }
    public void HandleClickIcon()
    {
        // Only normal game mode opens the info panel on click.
        if (DataBinder.Instance.GameMode != Constant.GAME_MODE_NORMAL)
        {
            return;
        }
        CommunityInfoPanel.Instance.Show(data);
    }
    public void Clear()
    {
        // Kills the lock-icon tweens before the icon is destroyed, then removes its resident
        // preview items.
        ClearLockStateView();
        for (int i = residentPreviewList.childCount - 1; i >= 0; i--)
        {
            Destroy(residentPreviewList.GetChild(i).gameObject);
        }
    }

    public void ShowResidentPreviews(bool show)
    {
        residentPreviewList.gameObject.SetActive(show);
    }

    public Vector2 GetStateCenterLocalPos()
    {
        return stateImage.transform.localPosition;
    }

    private void UpdateResidentPreviews()
    {
        // Reactivates the list, which may have been hidden by ShowResidentPreviews, then adds one
        // preview item for each resident type with a positive count.
        residentPreviewList.gameObject.SetActive(true);
        int normal = data.stageNormalNum;
        if (normal > 0)
        {
            SpawnResidentPreviewItem(Constant.R_TYPE_NORMAL, normal);
        }
        int rampage = data.stageRampageNum;
        if (rampage > 0)
        {
            SpawnResidentPreviewItem(Constant.R_TYPE_FLASH, rampage);
        }
        int micro = data.stageMicroNum;
        if (micro > 0)
        {
            SpawnResidentPreviewItem(Constant.R_TYPE_MICRO, micro);
        }
    }
    private void SpawnResidentPreviewItem(int rType, int num)
    {
        GameObject gameObj = Instantiate(residentPreviewPrefab, residentPreviewList);
        ResidentPreviewItem previewItem = gameObj.GetComponent<ResidentPreviewItem>();
        previewItem.UpdateData(data.id, rType, num);
    }
}
