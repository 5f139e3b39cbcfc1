/*
 * A small working replacement for the outside event-messenger script, written from its callers:
 * listeners by event name with no argument or one typed argument, broadcasts to the listeners of
 * that name and type, and permanent events that survive scene loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public delegate void Callback();
public delegate void Callback<T>(T arg);

public static class Messenger
{
    static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();
    static readonly HashSet<string> permanent = new HashSet<string>();

    public static void MarkAsPermanent(string eventType) { permanent.Add(eventType); }

    /// <summary>Drops the listeners of events not marked permanent, or of every event.</summary>
    public static void Cleanup(bool all)
    {
        foreach (string eventType in eventTable.Keys.Where(k => all || !permanent.Contains(k)).ToList()) eventTable.Remove(eventType);
        if (all) permanent.Clear();
    }

    static void Add(string eventType, Delegate listener)
    {
        eventTable.TryGetValue(eventType, out Delegate existing);
        eventTable[eventType] = Delegate.Combine(existing, listener);
    }

    static void Remove(string eventType, Delegate listener)
    {
        if (!eventTable.TryGetValue(eventType, out Delegate existing)) return;
        Delegate rest = Delegate.Remove(existing, listener);
        if (rest == null) eventTable.Remove(eventType);
        else eventTable[eventType] = rest;
    }

    public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
    public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
    public static void RemoveListener(string eventType, Callback handler) { Remove(eventType, handler); }
    public static void RemoveListener<T>(string eventType, Callback<T> handler) { Remove(eventType, handler); }

    public static void Broadcast(string eventType)
    {
        if (eventTable.TryGetValue(eventType, out Delegate d) && d is Callback callback) callback();
    }

    public static void Broadcast<T>(string eventType, T arg)
    {
        if (eventTable.TryGetValue(eventType, out Delegate d) && d is Callback<T> callback) callback(arg);
    }
}
