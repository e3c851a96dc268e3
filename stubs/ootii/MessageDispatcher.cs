// Stand-in for ootii's Message Dispatcher (com.ootii.Messages): string-typed messages sent to listeners,
// immediately (delay 0) or from the player loop once the delay (real, unscaled seconds) has passed.
using System.Collections.Generic;
using UnityEngine;

namespace com.ootii.Messages
{
    /// <summary>
    /// Handlers are kept per message type string. A message whose Delay is not above zero is
    /// dispatched at once; any other waits in a queue until a PlayerLoop update finds
    /// Time.unscaledTime at its due time, then has its Delay set to zero. Only the queued path logs
    /// a handler's exception. Dispatch marks the message sent, calls a copy of the handler list and
    /// marks it handled after each handler. The first added listener or delayed message hooks the
    /// update and a reset that empties queue and listeners.
    /// </summary>
    public delegate void MessageHandler(IMessage rMessage);

    public interface IMessage
    {
        string Type { get; set; }
        object Sender { get; set; }
        object Recipient { get; set; }
        object Data { get; set; }
        float Delay { get; set; }
        bool IsSent { get; set; }
        bool IsHandled { get; set; }
    }

    public class Message : IMessage
    {
        public string Type { get; set; }
        public object Sender { get; set; }
        public object Recipient { get; set; }
        public object Data { get; set; }
        public float Delay { get; set; }
        public bool IsSent { get; set; }
        public bool IsHandled { get; set; }
    }

    public static class MessageDispatcher
    {
        private sealed class Pending { public IMessage Message; public float DueTime; }

        private static readonly Dictionary<string, List<MessageHandler>> Listeners = new Dictionary<string, List<MessageHandler>>();
        private static readonly List<Pending> Queue = new List<Pending>();
        private static bool _hooked;

        public static void AddListener(string rMessageType, MessageHandler rHandler, bool rImmediate = false)
        {
            if (rMessageType == null || rHandler == null) return;
            Hook();
            if (!Listeners.TryGetValue(rMessageType, out var list)) Listeners[rMessageType] = list = new List<MessageHandler>();
            if (!list.Contains(rHandler)) list.Add(rHandler);
        }

        public static void RemoveListener(string rMessageType, MessageHandler rHandler, bool rImmediate = false)
        {
            if (rMessageType == null || rHandler == null) return;
            if (Listeners.TryGetValue(rMessageType, out var list)) list.Remove(rHandler);
        }

        public static void ClearListeners() => Listeners.Clear();
        public static void ClearMessages() => Queue.Clear();

        public static void SendMessage(string rType, float rDelay = 0f) =>
            SendMessage(new Message { Type = rType, Delay = rDelay });

        public static void SendMessage(object rSender, string rType, object rData, float rDelay = 0f) =>
            SendMessage(new Message { Sender = rSender, Type = rType, Data = rData, Delay = rDelay });

        public static void SendMessage(IMessage rMessage)
        {
            if (rMessage == null) return;
            if (rMessage.Delay > 0f)
            {
                Hook();
                Queue.Add(new Pending { Message = rMessage, DueTime = Time.unscaledTime + rMessage.Delay });
                return;
            }
            Dispatch(rMessage);
        }

        private static void Dispatch(IMessage message)
        {
            message.IsSent = true;
            if (message.Type == null || !Listeners.TryGetValue(message.Type, out var list) || list.Count == 0) return;
            foreach (var handler in list.ToArray()) // listeners may add/remove themselves while handling
            {
                handler(message);
                message.IsHandled = true;
            }
        }

        private static void Hook()
        {
            if (_hooked) return;
            _hooked = true;
            PlayerLoop.AddUpdate(Tick);
            PlayerLoop.AddReset(() => { Queue.Clear(); Listeners.Clear(); });
        }

        private static void Tick()
        {
            if (Queue.Count == 0) return;
            float now = Time.unscaledTime;
            var due = new List<Pending>();
            foreach (var p in Queue) if (p.DueTime <= now) due.Add(p);
            foreach (var p in due)
            {
                Queue.Remove(p);
                p.Message.Delay = 0f;
                try { Dispatch(p.Message); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }
    }
}
