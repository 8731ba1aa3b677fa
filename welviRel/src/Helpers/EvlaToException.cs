/*
 * Gives the app its own exception base type. The two parameterless subclasses let callers catch a
 * session time-out or a missing network by type. MessagingCenterAlert only holds alert text and a
 * completion callback.
 */
using System;

namespace welviRel.Helpers
{
    public class EvlaToException : Exception
    {
        public EvlaToException()
        {
        }

        public EvlaToException(string msg) : base(msg)
        {
        }
    }


    public class SessionTimeOutException : EvlaToException
    {
        public SessionTimeOutException()
        {
        }
    }

    public class NoNetworkException : EvlaToException
    {
        public NoNetworkException()
        {
        }
    }


    public class MessagingCenterAlert
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string Cancel { get; set; }
        public Action OnCompleted { get; set; }
    }
}
