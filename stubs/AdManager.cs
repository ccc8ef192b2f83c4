// Stand-in for the ad service (rewarded videos). No ad can be loaded here, so ShowRewardVideo returns false
// and the game says so; only a test's own call (MakeAdAvailable) lets the next videos play and reward.
using System;

public class AdManager
{
    public static AdManager Instance = new AdManager();

    private bool initialized;
    private bool adAvailable;

    public void Init()
    {
        initialized = true;
    }

    /// <summary>For tests only: the next reward videos can be loaded and are watched to the end.</summary>
    public void MakeAdAvailable()
    {
        adAvailable = true;
    }

    /// <summary>Plays a reward video; false when no ad could be loaded (the callback is not called then).</summary>
    public bool ShowRewardVideo(Action<bool> callback)
    {
        if (!initialized || !adAvailable)
        {
            return false;
        }
        callback?.Invoke(true);
        return true;
    }
}
