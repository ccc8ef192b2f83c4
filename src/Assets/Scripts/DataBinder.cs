/*
 * A process-wide singleton that holds session and UI settings and relays game-state changes to
 * subscribers through C# events. Most members pair an event with either a property setter or a
 * Notify method. A caller writes a value or calls the method, and every attached handler runs
 * synchronously within that call. The setters for Day, Money, Goods, LeftMcNum, EpidemicData and
 * ContinueGuide store nothing and only forward the value, so the numbers themselves are kept
 * elsewhere, for example in GameData. Handlers stay attached to the singleton until they are
 * removed.
 */
using UnityEngine;

public class DataBinder
{
    /// <summary>
    /// Created eagerly on first use of the class; shared state and every event subscription go
    /// through this one object.
    /// </summary>
    public static DataBinder Instance = new DataBinder();

    /// <summary>
    /// These backing fields are public, so assigning one directly skips the matching change event;
    /// use the property when listeners must be told.
    /// </summary>
    public bool login;
    public bool antiAddictionChecked;
    public CommonGameData gameData;
    public bool guideMode;
    public int speed;
    public int streamModeSpeed;
    public int selectedDifficulty;
    public int selectedRoleId;
    public bool selectedRoleLocked;
    public int operationMode;
    public int gameMode;
    public int stageMode;
    public bool debug;
    
    public event System.Action<bool> OnLogin;
    /// <summary>
    /// The setter stores the value and then raises OnLogin, even when the new value equals the old
    /// one.
    /// </summary>
    public bool Login
    {
        get { return login; }
        set
        {
            login = value;
            OnLogin?.Invoke(value);
        }
    }

    public event System.Action<bool> OnAntiAddictionChecked;
    public bool AntiAddictionChecked
    {
        get { return antiAddictionChecked; }
        set
        {
            antiAddictionChecked = value;
            OnAntiAddictionChecked?.Invoke(value);
        }
    }

    public event System.Action<int> OnDayChanged;

    /// <summary>
    /// Write-only. The day is not kept here; each assignment only raises OnDayChanged with the
    /// assigned value, so a listener's copy is the only record on this object.
    /// </summary>
    public int Day
    {
        set { OnDayChanged?.Invoke(value); }
    }

    public event System.Action<int> OnMoneyChanged;
    public int Money
    {
        set { OnMoneyChanged?.Invoke(value); }
    }

    public event System.Action<int> OnGoodsChanged;
    public int Goods
    {
        set { OnGoodsChanged?.Invoke(value); }
    }
    
    public event System.Action<int> OnLeftMcNumChanged;
    public int LeftMcNum
    {
        set { OnLeftMcNumChanged?.Invoke(value); }
    }

    public event System.Action<EpidemicData> OnEpidemicDataChanged;
    public EpidemicData EpidemicData
    {
        set { OnEpidemicDataChanged?.Invoke(value); }
    }
    
    public event System.Action OnContinueGuide;
    /// <summary>
    /// The assigned value is ignored: assigning true or false both raise the parameterless
    /// OnContinueGuide.
    /// </summary>
    public bool ContinueGuide
    {
        set { OnContinueGuide?.Invoke(); }
    }

    public event System.Action<CommunityData> OnCommunityStateChanged;

    public void NotifyCommunityStateChanged(CommunityData communityData)
    {
        OnCommunityStateChanged?.Invoke(communityData);
    }
    
    public event System.Action<CommunityData> OnLockStateChanged;

    public void NotifyLockStateChanged(CommunityData communityData)
    {
        OnLockStateChanged?.Invoke(communityData);
    }
    
    public event System.Action<CommunityData> OnAcidTestStateChanged;

    public void NotifyAcidTestStateChanged(CommunityData communityData)
    {
        OnAcidTestStateChanged?.Invoke(communityData);
    }
    
    public event System.Action<EpidemicData> OnToQuarantineChanged;

    public void NotifyToQuarantinedChanged(EpidemicData epidemicData)
    {
        OnToQuarantineChanged?.Invoke(epidemicData);
    }
    
    public event System.Action<HospitalData> OnBuildHospitalStart;

    public void NotifyBuildHospitalStart(HospitalData hospitalData)
    {
        OnBuildHospitalStart?.Invoke(hospitalData);
    }

    public event System.Action<int> OnSpeedChanged;

    public int Speed
    {
        get { return speed; }
        set
        {
            speed = value;
            OnSpeedChanged?.Invoke(value);
        }
    }

    /// <summary>
    /// Advances streamModeSpeed through a fixed cycle and returns the new value: 2 goes to 3, and 3
    /// goes back to 1, or to 5 first when debug is set, and 5 goes to 1. Any other value, including
    /// the initial 0 and 1, goes to 2. Starting from 0 without debug gives 2, 3, 1, 2. This does
    /// not change speed and raises no event.
    /// </summary>
    public int SwitchStreamModeSpeed()
    {
        switch (streamModeSpeed)
        {
            case 2:
                streamModeSpeed = 3;
                break;
            case 3:
                if (debug)
                {
                    streamModeSpeed = 5;
                }
                else
                {
                    streamModeSpeed = 1;
                }
                break;
            case 5:
                streamModeSpeed = 1;
                break;
            default:
                streamModeSpeed = 2;
                break;
        }
        return streamModeSpeed;
    }
    
    public event System.Action OnLockdownAllTipsChanged;

    public void NotifyLockdownAllTipsChanged()
    {
        OnLockdownAllTipsChanged?.Invoke();
    }
    
    public event System.Action OnUnlockdownAllTipsChanged;

    public void NotifyUnlockdownAllTipsChanged()
    {
        OnUnlockdownAllTipsChanged?.Invoke();
    }
    
    public event System.Action OnAcidTestAllTipsChanged;

    public void NotifyAcidTestAllTipsChanged()
    {
        OnAcidTestAllTipsChanged?.Invoke();
    }
    
    public event System.Action OnGrantAllTipsChanged;

    public void NotifyGrantAllTipsChanged()
    {
        OnGrantAllTipsChanged?.Invoke();
    }
    
    public event System.Action OnQuarantineAllTipsChanged;

    public void NotifyQuarantineAllTipsChanged()
    {
        OnQuarantineAllTipsChanged?.Invoke();
    }
    
    public event System.Action OnObstacleTipsChanged;

    public void NotifyObstacleTipsChanged()
    {
        OnObstacleTipsChanged?.Invoke();
    }

    public event System.Action<int> OnSelectedRoleIdChanged;

    public int SelectedRoleId
    {
        get { return selectedRoleId; }
        set
        {
            selectedRoleId = value;
            OnSelectedRoleIdChanged?.Invoke(value);
        }
    }

    public event System.Action<int> OnOperationModeChanged;
    public event System.Action<int, int> OnOperationModeChanged2;

    /// <summary>
    /// Setting this raises both events, even when the value has not changed. The single-argument
    /// event goes first, with the new value. The second event then gets the old and the new values.
    /// </summary>
    public int OperationMode
    {
        get { return operationMode; }
        set
        {
            // The previous mode is read before the overwrite; otherwise OnOperationModeChanged2
            // would receive the new value twice.
            var prevOperationMode = operationMode;
            operationMode = value;
            OnOperationModeChanged?.Invoke(value);
            OnOperationModeChanged2?.Invoke(prevOperationMode, value);
        }
    }
    
    public event System.Action<int> OnGameModeChanged;

    public int GameMode
    {
        get { return gameMode; }
        set
        {
            gameMode = value;
            OnGameModeChanged?.Invoke(value);
        }
    }

    public event System.Action<StageData> OnStageDataChanged;
    /// <summary>
    /// There is no getter: the stage is stored in the gameData field, typed CommonGameData, and
    /// listeners receive the same object.
    /// </summary>
    public StageData StageData
    {
        set
        {
            this.gameData = value;
            OnStageDataChanged?.Invoke(value);
        }
    }
}
