namespace DLibCommon.Interfaces
{
    /// <summary>
    /// A table of a DLib database.
    /// </summary>
    public interface IDTable
    {
        string Name { get; }
    }
}
