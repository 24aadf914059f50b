// Stand-in for QuaraNo.Cms, the CMS library that can't be had: the message broker listener, serialization on
// Newtonsoft.Json, the request logger contract, the session contract with a plain stand-in session for the host
// to hand in (the CMS's sign-in is not rebuilt) and the sign-in model.
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using QuaraNo.Common.MessageBroker;

namespace QuaraNo.Cms
{
    public class SignInModel
    {
        [DataType(DataType.Password)]
        public virtual string Password { get; set; }
    }
}

namespace QuaraNo.Cms.Notify
{
    /// <summary>
    /// Once the application has started, hands each message of type T on the broker to ForceUpdate.
    /// </summary>
    public abstract class CmsMessageBrokerListener<T>
    {
        protected CmsMessageBrokerListener(IHostApplicationLifetime applicationLifetime, IMessageBroker broker)
        {
            applicationLifetime.ApplicationStarted.Register(() => broker.Subscribe<T>(ForceUpdate));
        }

        public abstract void ForceUpdate(T message);
    }
}

namespace QuaraNo.Cms.Serialization
{
    public class CmsSerializationHelper
    {
        public string SerializeObject(object value) => JsonConvert.SerializeObject(value);

        public object DeserializeObject(string value, Type type) => JsonConvert.DeserializeObject(value, type);
    }
}

namespace QuaraNo.Cms.Common
{
    public class CmsRequestContext
    {
    }

    public class CmsRequestLoggerModel
    {
    }

    public interface CmsRequestLogger
    {
        CmsRequestLoggerModel RequestLog { get; set; }

        void CleanupLogs(CmsRequestContext requestContext);

        void SetDisableRequestLogging(bool value);

        long GetReferenceId();

        void Set();

        void SetSessionDetails(ISessionContainer session);
    }

    public class Account
    {
        public uint Id { get; set; }
    }

    public interface ISessionContainer
    {
        uint SessionId { get; }

        Account Account { get; }

        bool HasSession();
    }

    /// <summary>
    /// Plain stand-in session, for the host to hand in.
    /// </summary>
    public class SessionContainer : ISessionContainer
    {
        public uint SessionId { get; set; }

        public Account Account { get; set; }

        public bool HasSession() => SessionId != 0;
    }
}
