/*
 * Maps event names to multicast delegates, with a separate static table for each argument type, so
 * an int event and a plain event may share a name without meeting. StartListening combines a
 * listener into the name's chain, StopListening takes it out, and a Trigger call runs the chain
 * with its value, listeners in the order they were added. The tables are static, so a listener
 * stays called until it is stopped with an equal delegate, as UIQuests does from OnClose.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Named events, one table per argument type. A trigger with no listener does nothing.
/// </summary>
public static class UnityEventManager
{
    /// <summary>
    /// A name stays in its table once added, even after its last listener is removed; its value is
    /// then null.
    /// </summary>
    static Dictionary<string, Action> _events = new Dictionary<string, Action>();
    static Dictionary<string, Action<int>> _intEvents = new Dictionary<string, Action<int>>();
    static Dictionary<string, Action<string>> _stringEvents = new Dictionary<string, Action<string>>();
    static Dictionary<string, Action<GameObject>> _goEvents = new Dictionary<string, Action<GameObject>>();
    static Dictionary<string, Action<bool>> _boolEvents = new Dictionary<string, Action<bool>>();
    static Dictionary<string, Action<SCPacket>> _packetEvents = new Dictionary<string, Action<SCPacket>>();

    /// <summary>
    /// TryGetValue leaves current null for a new name, and Delegate.Combine with null returns the
    /// listener itself; adding the same listener twice makes it run twice per trigger.
    /// </summary>
    static void Add<D>(Dictionary<string, D> events, string eventName, D listener) where D : Delegate
    {
        D current;
        events.TryGetValue(eventName, out current);
        events[eventName] = (D)Delegate.Combine(current, listener);
    }

    /// <summary>
    /// Delegate.Remove takes out the last matching occurrence; a listener never added leaves the
    /// chain as it was.
    /// </summary>
    static void Remove<D>(Dictionary<string, D> events, string eventName, D listener) where D : Delegate
    {
        D current;
        if (events.TryGetValue(eventName, out current))
            events[eventName] = (D)Delegate.Remove(current, listener);
    }

    /// <summary>
    /// Null for a name never added or with no listeners left, which each Trigger method checks
    /// before calling.
    /// </summary>
    static D Get<D>(Dictionary<string, D> events, string eventName) where D : Delegate
    {
        D current;
        events.TryGetValue(eventName, out current);
        return current;
    }

    public static void StartListening(string eventName, Action listener) { Add(_events, eventName, listener); }
    public static void StopListening(string eventName, Action listener) { Remove(_events, eventName, listener); }
    /// <summary>
    /// The chain is read into a local first; delegates are immutable, so a listener that starts or
    /// stops listening while it runs changes only later triggers.
    /// </summary>
    public static void TriggerEvent(string eventName)
    {
        Action action = Get(_events, eventName);
        if (action != null) action();
    }

    public static void StartListeningIntEvent(string eventName, Action<int> listener) { Add(_intEvents, eventName, listener); }
    public static void StopListeningIntEvent(string eventName, Action<int> listener) { Remove(_intEvents, eventName, listener); }
    public static void TriggerIntEvent(string eventName, int value)
    {
        Action<int> action = Get(_intEvents, eventName);
        if (action != null) action(value);
    }

    public static void StartListeningStringEvent(string eventName, Action<string> listener) { Add(_stringEvents, eventName, listener); }
    public static void StopListeningStringEvent(string eventName, Action<string> listener) { Remove(_stringEvents, eventName, listener); }
    public static void TriggerStringEvent(string eventName, string value)
    {
        Action<string> action = Get(_stringEvents, eventName);
        if (action != null) action(value);
    }

    public static void StartListeningGoEvent(string eventName, Action<GameObject> listener) { Add(_goEvents, eventName, listener); }
    public static void StopListeningGoEvent(string eventName, Action<GameObject> listener) { Remove(_goEvents, eventName, listener); }

    public static void StartListeningBoolEvent(string eventName, Action<bool> listener) { Add(_boolEvents, eventName, listener); }
    public static void StopListeningBoolEvent(string eventName, Action<bool> listener) { Remove(_boolEvents, eventName, listener); }

    public static void StartListeningPacketEvent(string eventName, Action<SCPacket> listener) { Add(_packetEvents, eventName, listener); }
    public static void StopListeningPacketEvent(string eventName, Action<SCPacket> listener) { Remove(_packetEvents, eventName, listener); }
    public static void TriggerPacketEvent(string eventName, SCPacket packet)
    {
        Action<SCPacket> action = Get(_packetEvents, eventName);
        if (action != null) action(packet);
    }
}
