namespace SMART.GeometryExtractor.Interfaces
{
    /// <summary>
    /// The main window's view model, as the start resolves it.
    /// </summary>
    public interface IShell
    {
    }
}
