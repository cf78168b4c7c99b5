/*
 * Places a Windows service in the Event Log load-order group by writing its Group registry value.
 */
using Serilog;
using System;
using Microsoft.Win32;

namespace  Core.Helpers
{
    /// <summary>
    /// Для установки достаточного приоритета запуска
    /// </summary>
    public static class PriorityRunHelper
    {
        private const string ServicesFolderRegPath = @"SYSTEM\CurrentControlSet\Services";
        private const string GroupRegKey = "Group";
        private const string EventLogRegValue = "Event Log";

        /// <summary>
        /// Установка приоритета запуска через реестр
        /// </summary>
        public static void SetPriority(string serviceName, ILogger logger)
        {
            try
            {
                using (RegistryKey registryKey = Registry.LocalMachine)
                {
                    // The service key is created if it does not exist, e.g.
                    // SYSTEM\CurrentControlSet\Services\MyService for serviceName MyService.
                    using (RegistryKey regKey = registryKey.CreateSubKey($@"{ServicesFolderRegPath}\{serviceName}"))
                    {
                        regKey.SetValue(GroupRegKey, EventLogRegValue, RegistryValueKind.String);
                        regKey.Flush();
                    }
                    registryKey.Flush();
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as lacking rights to HKLM, is logged and swallowed, so the
                // caller carries on.
                logger.Error(exception: ex, ex.Message);
            }
        }
    }
}
