/*
 * Named messages with or without one argument; a handler is unregistered by passing the same name
 * and delegate.
 */
using System;

namespace GameKit.Services
{
    public interface IMessageService
    {
        void Register(string name, Action handler);

        void Register<T>(string name, Action<T> handler);

        void Unregister(string name, Action handler);

        void Unregister<T>(string name, Action<T> handler);

        void Send(string name);

        void Send<T>(string name, T arg);
    }
}
