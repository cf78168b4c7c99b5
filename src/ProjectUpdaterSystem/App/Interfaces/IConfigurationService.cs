/*
 * Gets, loads and saves UpdaterConfig; its tests expect the first Get to write defaults.
 */
using App.Models.Config;

namespace App.Interfaces
{
    public interface IConfigurationService
    {
        UpdaterConfig Get();

        void Save(UpdaterConfig config);

        UpdaterConfig Load();
    }
}
