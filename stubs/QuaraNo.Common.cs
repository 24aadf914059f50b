// Stand-in for QuaraNo.Common, the maker's library that can't be had: value conversion, type helpers,
// the remote address of a request, and an in-process message broker in place of the broker server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using Microsoft.AspNetCore.Http;

namespace QuaraNo
{
    public static class TypeExtensions
    {
        public static Type NormalizeFieldType(this Type type) => Nullable.GetUnderlyingType(type) ?? type;

        public static TypeCode GetTypeCode(this Type type) => Type.GetTypeCode(type);
    }
}

namespace QuaraNo.Common
{
    public static class ConvertValue
    {
        public static T To<T>(object value, IFormatProvider provider) =>
            value == null ? default : (T)Convert.ChangeType(value, typeof(T).NormalizeFieldType(), provider);
    }

    public record RemoteIPAddress(IPAddress address);

    public static class HttpRequestExtensions
    {
        public static RemoteIPAddress RemoteIPAddres(this HttpRequest request) => new RemoteIPAddress(request.HttpContext.Connection.RemoteIpAddress);
    }
}

namespace QuaraNo.Common.MessageBroker
{
    public interface IMessageBroker
    {
        void Publish<T>(T message);

        void Subscribe<T>(Action<T> handler);
    }

    /// <summary>
    /// Stand-in for the broker server: hands each published message to the subscribers of its type, in this process.
    /// </summary>
    public class InProcessMessageBroker : IMessageBroker
    {
        private readonly ConcurrentDictionary<Type, List<Action<object>>> Subscribers = new ConcurrentDictionary<Type, List<Action<object>>>();

        public void Publish<T>(T message)
        {
            if (Subscribers.TryGetValue(typeof(T), out var handlers))
                lock (handlers)
                    handlers.ForEach(handler => handler(message));
        }

        public void Subscribe<T>(Action<T> handler)
        {
            var handlers = Subscribers.GetOrAdd(typeof(T), _ => new List<Action<object>>());
            lock (handlers)
                handlers.Add(message => handler((T)message));
        }
    }
}
