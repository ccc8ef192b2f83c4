/*
 * Holds the mutable state of one running game, extending CommonGameData with the day, resources,
 * virus and epidemic data, stars, hospitals and a list of queued events. Each constructed instance
 * registers itself as GameData.Instance, so the one created last wins. The hospital helpers walk
 * hospitalDatas in list order: UseHospitalCapacity fills earlier hospitals first, and
 * ReleaseHospitalCapacity frees patients from the front, using HospitalData for each hospital's
 * room and leftovers. EventData generators query this object through HasCommunityEventData and
 * GetStarData, and the obstacle helpers prune used entries from the inherited obstacleDatas list.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[System.Serializable]
public class GameData : CommonGameData {

    public static GameData Instance;
    public int day;
    public int goods;
    public int mcNum;
    public int leftMcNum;
    public int money;
    public int grantAllTimes;
    public VirusData virusData;
    public EpidemicData epidemicData;
    public List<EventConfigData> eventConfigDatas;
    public Dictionary<int, StarData> starDictionary;
    public List<HospitalConfigData> hospitalConfigDatas;
    public List<HospitalData> hospitalDatas;
    public HospitalData buildingHospitalData;
    /// <summary>
    /// Initialized inline, so events can be appended before any other setup; AddEventData adds at
    /// the tail.
    /// </summary>
    public LinkedList<EventData> eventDatas = new LinkedList<EventData>();
    public int result;
    public int difficulty;
    public int roleId;
    public int iconPerResident;

    public GameData()
    {
        Instance = this;
    }

    /// <summary>
    /// Returns null when no star has been registered or the id is absent, since TryGetValue leaves
    /// the out value at its default.
    /// </summary>
    public StarData GetStarData(int id)
    {
        if (starDictionary == null)
        {
            return null;
        }
        starDictionary.TryGetValue(id, out StarData starData);
        return starData;
    }

    /// <summary>
    /// A linear scan that matches the event id first and then compares the community. The as cast
    /// expects every event with that id to be a CommunityEventData, which the community-event
    /// generators create.
    /// </summary>
    public bool HasCommunityEventData(int eventId, int communityId)
    {
        foreach (var eventData in eventDatas)
        {
            if (eventData.id == eventId)
            {
                CommunityEventData communityEventData = eventData as CommunityEventData;
                if (communityEventData.communityData.id == communityId)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void AddEventData(EventData eventData)
    {
        eventDatas.AddLast(eventData);
    }

    public string EventConfigDatasToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("================事件配置信息================\n");
        if (eventConfigDatas != null)
        {
            foreach (var eventConfigData in eventConfigDatas)
            {
                stringBuilder.Append(EventData.GetName(eventConfigData.eventId)).Append("：").Append(eventConfigData.times).Append("\n");
            }
        }
        stringBuilder.Append("=========================================");
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Creates the dictionary on first use; a star with an id already present replaces the earlier
    /// entry.
    /// </summary>
    public void AddStarData(StarData starData)
    {
        if (starDictionary == null)
        {
            starDictionary = new Dictionary<int, StarData>();
        }
        starDictionary[starData.id] = starData;
    }

    public bool HasStar()
    {
        if (starDictionary == null)
        {
            return false;
        }
        return starDictionary.Count > 0;
    }

    public bool HasHospitalLeftCapacity()
    {
        if (hospitalDatas == null || hospitalDatas.Count == 0)
        {
            return false;
        }

        foreach (var hospitalData in hospitalDatas)
        {
            if (hospitalData.HasLeftCapacity())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Hospitals still under construction add 0 to the total.
    /// </summary>
    public int GetHospitalLeftCapacity()
    {
        if (hospitalDatas == null || hospitalDatas.Count == 0)
        {
            return 0;
        }

        int num = 0;
        foreach (var hospitalData in hospitalDatas)
        {
            num += hospitalData.GetLeftCapacity();
        }

        return num;
    }

    public int GetHospitalUsedCapacity()
    {
        if (hospitalDatas == null || hospitalDatas.Count == 0)
        {
            return 0;
        }

        int num = 0;
        foreach (var hospitalData in hospitalDatas)
        {
            num += hospitalData.positiveNum + hospitalData.asymptomaticNum;
        }

        return num;
    }
    
    /// <summary>
    /// Fills hospitals greedily in list order. With free room of [3, 0, 10] and value 5, the first
    /// hospital takes 3, the second 0 and the third 2. Any amount beyond the total free room is
    /// neither placed nor returned. A null hospitalDatas list throws.
    /// </summary>
    public void UseHospitalCapacity(int value, bool positive)
    {
        foreach (var hospitalData in hospitalDatas)
        {
            int leftCapacity = hospitalData.GetLeftCapacity();
            if (value <= leftCapacity)
            {
                hospitalData.UseCapacity(value, positive);
                break;
            }

            hospitalData.UseCapacity(leftCapacity, positive);
            value -= leftCapacity;
        }
    }
    
    /// <summary>
    /// Each hospital releases what it can and passes the rest on. With confirmed counts [2, 5],
    /// releasing 4 empties the first hospital and leaves 3 in the second. Zero or negative amounts
    /// return before the list is touched.
    /// </summary>
    public void ReleaseHospitalCapacity(int value, bool positive)
    {
        if (value <= 0) {
            return;
        }

        foreach (var hospitalData in hospitalDatas)
        {
            value = hospitalData.ReleaseCapacity(value, positive);
            if (value <= 0)
            {
                break;
            }
        }
    }

    public string HospitalDatasToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("================方舱信息================\n");
        if (hospitalDatas != null)
        {
            foreach (var hospitalData in hospitalDatas)
            {
                stringBuilder.Append(hospitalData.name).Append("：").Append(hospitalData.positiveNum).Append(",").Append(hospitalData.asymptomaticNum).Append("\n");
            }
        }
        stringBuilder.Append("=========================================");
        return stringBuilder.ToString();
    }

    public void AddHospitalData(HospitalData hospitalData)
    {
        if (hospitalDatas == null)
        {
            hospitalDatas = new List<HospitalData>();
        }
        hospitalDatas.Add(hospitalData);
    }

    public int GetHospitalCount()
    {
        if (hospitalDatas == null)
        {
            return 0;
        }
        return hospitalDatas.Count;
    }
    
    /// <summary>
    /// Building is refused while another hospital is being built, at HOSPITAL_LIMIT, with no
    /// configs, or when money is below the price of hospitalConfigDatas[0]; only that first entry's
    /// price is checked.
    /// </summary>
    public bool CanBuildHospital()
    {
        if (buildingHospitalData != null)
        {
            return false;
        }

        if (GetHospitalCount() >= Constant.HOSPITAL_LIMIT)
        {
            return false;
        }

        if (hospitalConfigDatas == null || hospitalConfigDatas.Count == 0)
        {
            return false;
        }
        
        if (money < hospitalConfigDatas[0].money)
        {
            return false;
        }

        return true;
    }

    public int GetObstacleDataCount()
    {
        if (obstacleDatas != null)
        {
            return obstacleDatas.Count;
        }
        return 0;
    }

    /// <summary>
    /// bigWhiteObstacleDatas is cleared on every call, even when there are no obstacles to prune.
    /// </summary>
    public void ClearUsedObstacleDatas()
    {
        bigWhiteObstacleDatas = null;
        if (obstacleDatas == null || obstacleDatas.Count <= 0)
        {
            return;
        }

        var node = obstacleDatas.First;
        while (node != null)
        {
            if (node.Value.used)
            {
                LinkedListNode<ObstacleData> removedNode = node;
                // Next is read before Remove, because a removed node no longer links into the
                // list.
                node = node.Next;
                obstacleDatas.Remove(removedNode);
            }
            else
            {
                node = node.Next;
            }
        }
    }

    /// <summary>
    /// Returns true as soon as one obstacle is unused; returns false for a null or empty list.
    /// </summary>
    public bool HasUnusedObstacleData()
    {
        if (obstacleDatas == null || obstacleDatas.Count <= 0)
        {
            return false;
        }

        foreach (var obstacleData in obstacleDatas)
        {
            if (!obstacleData.used)
            {
                return true;
            }
        }

        return false;
    }
}
