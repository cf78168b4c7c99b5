/*
 * Path of the WindowsServices folder under the updater root.
 */
namespace App.Interfaces
{
    public interface IWindowsServicePathService
    {
        string WindowsServicesPath { get; }
    }
}
