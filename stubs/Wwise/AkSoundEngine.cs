// Stand-in for the Wwise sound engine (AkSoundEngine, AkEvent): posted events are recorded, readable by the host.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each post adds an AkPostedEvent with the next playing id, which StopPlayingID marks as stopped.
/// </summary>
public class AkPostedEvent
{
    public uint eventId;
    public string eventName;
    public string objectName;
    public uint playingId;
    public bool stopped;
}

public static class AkSoundEngine
{
    private static uint s_nextPlayingId = 1;

    public static readonly List<AkPostedEvent> Posted = new List<AkPostedEvent>();

    public static uint PostEvent(uint in_eventID, GameObject in_gameObjectID)
    {
        return Post(in_eventID, null, in_gameObjectID);
    }

    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
    {
        return Post(0, in_pszEventName, in_gameObjectID);
    }

    private static uint Post(uint eventId, string eventName, GameObject go)
    {
        var posted = new AkPostedEvent
        {
            eventId = eventId,
            eventName = eventName,
            objectName = go == null ? null : go.name,
            playingId = s_nextPlayingId++
        };
        Posted.Add(posted);
        // Never fails here; the real engine returns 0 when posting fails.
        return posted.playingId;
    }

    public static void StopPlayingID(uint in_playingID)
    {
        foreach (AkPostedEvent posted in Posted)
        {
            if (posted.playingId == in_playingID)
            {
                posted.stopped = true;
            }
        }
    }
}

public class AkEvent : MonoBehaviour
{
    public List<int> triggerList = new List<int>();
}
