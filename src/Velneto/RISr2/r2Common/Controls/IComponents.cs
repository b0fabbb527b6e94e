using System.ComponentModel;

namespace Velneto.RISr2.r2Common.Controls
{
    /// <summary>
    /// A control of the client that exposes its designer components.
    /// </summary>
    public interface IComponents
    {
        IContainer Components { get; }
    }
}
