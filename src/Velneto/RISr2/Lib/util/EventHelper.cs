using System;
using System.Reflection;

namespace Velneto.RISr2.Lib.util
{
    /// <summary>
    /// Adds and removes event handlers by event name. The source is an object, or a Type for a
    /// static event; a static event can also be reached through an instance. The handler is
    /// converted to the event's delegate type when it has another one of the same signature.
    /// </summary>
    public static class EventHelper
    {
        private const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;

        public static void RegisterEvent(object aSource, string aEventName, Delegate aHandler)
        {
            Call(aSource, aEventName, aHandler, true);
        }

        public static void UnRegisterEvent(object aSource, string aEventName, Delegate aHandler)
        {
            Call(aSource, aEventName, aHandler, false);
        }

        private static void Call(object aSource, string aEventName, Delegate aHandler, bool aAdd)
        {
            Type type = aSource as Type ?? aSource.GetType();
            EventInfo info = type.GetEvent(aEventName, Flags);
            if (info == null)
                throw new ArgumentException(string.Format("{0} has no event {1}", type.FullName, aEventName), "aEventName");
            MethodInfo method = aAdd ? info.GetAddMethod(true) : info.GetRemoveMethod(true);
            Delegate handler = aHandler.GetType() == info.EventHandlerType
                ? aHandler
                : Delegate.CreateDelegate(info.EventHandlerType, aHandler.Target, aHandler.Method);
            method.Invoke(method.IsStatic ? null : aSource, new object[] { handler });
        }
    }
}
