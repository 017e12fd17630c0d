/*
 * Declares a parameterless delegate and an updater contract whose Update returns bool.
 */
namespace AppUpdaterC
{
    public delegate void ShowHandler();

    public interface IAppUpdater
    {
        bool Update();
    }
}
