/*
 * Paths of the updater root and its Service and ComponentsUpdater subfolders.
 */
namespace App.Interfaces
{
    public interface IUpdaterPathService
    {
        string RootFolderPath { get; }

        string ServiceFolderPath { get; }

        string ComponentsUpdaterPath { get; }
    }
}
