using System;
using System.Collections.Generic;

namespace Velneto.RISr2.r2Common.Event_Handlers.EventHandlers
{
    /// <summary>
    /// Named events of the whole client (e.g. "StatusBarUpdate"), raised by one part and handled
    /// by another, such as the host's status bar.
    /// </summary>
    public class GlobalEventHandler
    {
        private static readonly GlobalEventHandler mInstance = new GlobalEventHandler();
        private readonly Dictionary<string, EventHandler> mHandlers = new Dictionary<string, EventHandler>();

        public static GlobalEventHandler getInstance()
        {
            return mInstance;
        }

        /// <summary>Adds a handler to the named event.</summary>
        public void RegisterEvent(string aEventName, EventHandler aHandler)
        {
            lock (mHandlers)
            {
                mHandlers.TryGetValue(aEventName, out EventHandler handlers);
                mHandlers[aEventName] = handlers + aHandler;
            }
        }

        /// <summary>Raises the named event to its handlers; nothing happens when it has none.</summary>
        public void FireEvent(string aEventName, EventArgs aArgs)
        {
            EventHandler handlers;
            lock (mHandlers)
            {
                mHandlers.TryGetValue(aEventName, out handlers);
            }
            handlers?.Invoke(this, aArgs);
        }
    }

    /// <summary>
    /// A message for a panel of the status bar.
    /// </summary>
    public class StatusBarMessageArgs : EventArgs
    {
        public StatusBarMessageArgs(int aCode, string aMessage)
        {
            Code = aCode;
            Message = aMessage;
        }

        /// <summary>The StatusBarCode of the panel.</summary>
        public int Code { get; }
        public string Message { get; }
    }
}
