/*
 * Contract for running a command and installing or removing service executables.
 */
namespace App.Interfaces
{
    public interface ICmdService
    {
        void Run(string command);

        void RunInstallService(string path);

        void RunUninstallService(string path);
    }
}
