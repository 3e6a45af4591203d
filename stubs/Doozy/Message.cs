// Stand-in for the Doozy UI kit's message bus (Doozy.Engine.Message): messages are sent by type to
// the listeners added for that type, at once and in the order they were added.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Doozy.Engine
{
    public class Message
    {
        private static readonly Dictionary<Type, List<Delegate>> listeners = new Dictionary<Type, List<Delegate>>();

        public static void AddListener<T>(Action<T> callback) where T : Message
        {
            if (!listeners.TryGetValue(typeof(T), out var list)) listeners[typeof(T)] = list = new List<Delegate>();
            list.Add(callback);
        }

        public static void RemoveListener<T>(Action<T> callback) where T : Message
        {
            if (listeners.TryGetValue(typeof(T), out var list)) list.Remove(callback);
        }

        public static void Send<T>(T message) where T : Message
        {
            if (!listeners.TryGetValue(typeof(T), out var list)) return;
            foreach (var callback in list.ToArray()) ((Action<T>)callback)(message);
        }
    }

    public class GameEventMessage : Message
    {
        public string EventName;

        public GameEventMessage(string eventName) => EventName = eventName;

        public static void SendEvent(string eventName)
        {
            Debug.Log("[event] " + eventName);
            Send(new GameEventMessage(eventName));
        }
    }
}
