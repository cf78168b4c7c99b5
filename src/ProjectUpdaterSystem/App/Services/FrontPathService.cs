/*
 * Looks for the front plugins folder under Program Files, then Program Files (x86), and returns
 * the first that exists, or null when neither does. It also lists whichever cash server folders
 * exist under the roaming and the common application data folders, from zero to two. That list is
 * lazy, so existence is checked each time it is enumerated.
 */
using App.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace App.Services
{
    public class FrontPathService : IFrontPathService
    {
        public string SearchPluginsFolder()
        {
            return new[] { Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolder.ProgramFilesX86 }
                .Select(folder => Path.Combine(Environment.GetFolderPath(folder), "iiko", "iikoRMS", "Front.Net", "Plugins"))
                .FirstOrDefault(Directory.Exists);
        }

        public IEnumerable<string> SearchCashServerFolders()
        {
            return new[] { Environment.SpecialFolder.ApplicationData, Environment.SpecialFolder.CommonApplicationData }
                .Select(folder => Path.Combine(Environment.GetFolderPath(folder), "iiko", "CashServer"))
                .Where(Directory.Exists);
        }
    }
}
