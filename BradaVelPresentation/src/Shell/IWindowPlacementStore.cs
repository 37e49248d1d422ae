/*
 * Loads and saves a WindowPlacement synchronously, and Load returns a non-nullable placement.
 */
namespace BradaVel.Presentation.Shell;

public interface IWindowPlacementStore
{
    WindowPlacement Load();
    void Save(WindowPlacement placement);
}
