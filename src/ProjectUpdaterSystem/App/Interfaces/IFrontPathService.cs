/*
 * Finds the front plugins folder and any cash server folders on this machine.
 */
using System.Collections.Generic;

namespace App.Interfaces
{
    public interface IFrontPathService
    {
        string SearchPluginsFolder();

        IEnumerable<string> SearchCashServerFolders();
    }
}
