/*
 * Serializable settings for one event kind, keyed by eventId; the constructor sets only the id and
 * leaves times, cd, lastDay and chance at zero.
 */
using UnityEngine;

[System.Serializable]
public class EventConfigData {

    public int eventId;
    public int times;
    public int cd;
    public int lastDay;
    public float chance;
    
    public EventConfigData(int eventId)
    {
        this.eventId = eventId;
    }
}
