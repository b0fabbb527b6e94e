namespace Velneto.RISr2.Datastore
{
    /// <summary>Shared instances of the datasets, whose tables and columns callers name.</summary>
    public static class DSDetails
    {
        public static readonly WebReference.StudySeries StudySeries = new WebReference.StudySeries();
    }
}
