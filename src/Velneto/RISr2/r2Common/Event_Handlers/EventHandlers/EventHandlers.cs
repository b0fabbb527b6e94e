/*
 * Declares delegate types for events that carry nothing, or one string, boolean, integer or string
 * array.
 */
namespace Velneto.RISr2.r2Common.Event_Handlers.EventHandlers
{
    public delegate void VoidEventHandler();
    public delegate void StringEventHandler(string aValue);
    public delegate void BooleanEventHandler(bool aValue);
    public delegate void IntEventHandler(int aValue);
    public delegate void StringArrayEventHandler(string[] aValues);
}
