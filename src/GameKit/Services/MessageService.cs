/*
 * Dispatches named messages to the delegates stored for each name. Register appends a handler to
 * its name's list and Unregister takes one occurrence out. Send walks a snapshot of that list and
 * calls only the handlers whose delegate type fits the call. A name that was never registered is
 * ignored by Send.
 */
using System;
using System.Collections.Generic;

namespace GameKit.Services
{
    /// <summary>
    /// Handlers are called in registration order, once per registration; a message with an
    /// argument reaches the handlers whose parameter type accepts it.
    /// </summary>
    public class MessageService : IMessageService
    {
        /// <summary>
        /// Keyed by message name; one list may hold plain Action and Action&lt;T&gt; delegates for
        /// different T side by side.
        /// </summary>
        private readonly Dictionary<string, List<Delegate>> handlers = new Dictionary<string, List<Delegate>>();

        public void Register(string name, Action handler)
        {
            this.Add(name, handler);
        }

        public void Register<T>(string name, Action<T> handler)
        {
            this.Add(name, handler);
        }

        public void Unregister(string name, Action handler)
        {
            this.Remove(name, handler);
        }

        public void Unregister<T>(string name, Action<T> handler)
        {
            this.Remove(name, handler);
        }

        public void Send(string name)
        {
            foreach (var handler in this.GetHandlers(name))
            {
                var action = handler as Action;
                if (action != null)
                {
                    action();
                }
            }
        }

        public void Send<T>(string name, T arg)
        {
            foreach (var handler in this.GetHandlers(name))
            {
                // Plain Action handlers and handlers for an unrelated argument type fail this cast
                // and are skipped, just as Send(name) skips every Action<T>.
                var action = handler as Action<T>;
                if (action != null)
                {
                    action(arg);
                }
            }
        }

        private void Add(string name, Delegate handler)
        {
            if (!this.handlers.ContainsKey(name))
            {
                this.handlers[name] = new List<Delegate>();
            }

            // The same delegate added twice is called twice per send.
            this.handlers[name].Add(handler);
        }

        private void Remove(string name, Delegate handler)
        {
            List<Delegate> list;
            if (this.handlers.TryGetValue(name, out list))
            {
                // Removes only the first equal delegate; the list stays in the dictionary even
                // when it becomes empty.
                list.Remove(handler);
            }
        }

        /// <summary>
        /// A copy, so handlers may register or unregister while a message is sent.
        /// </summary>
        private Delegate[] GetHandlers(string name)
        {
            List<Delegate> list;
            return this.handlers.TryGetValue(name, out list) ? list.ToArray() : new Delegate[0];
        }
    }
}
