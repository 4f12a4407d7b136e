// Stand-in for Tenjin's Unity plug-in: an analytics service that keeps the events it was sent.
using System.Collections.Generic;
using UnityEngine;

public static class Tenjin
{
    /// <summary>The names of the events sent, in order.</summary>
    public static List<string> sentEvents = new List<string>();

    static BaseTenjin instance;

    public static BaseTenjin getInstance(string apiKey)
    {
        if (instance == null)
            instance = new BaseTenjin();
        return instance;
    }
}

public class BaseTenjin
{
    public void SendEvent(string eventName)
    {
        Tenjin.sentEvents.Add(eventName);
        Debug.Log("[Tenjin] event " + eventName);
    }
}
