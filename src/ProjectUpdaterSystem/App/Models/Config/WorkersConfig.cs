/*
 * Declares no settings; Default builds a new instance on each read.
 */
namespace App.Models.Config
{
    public class WorkersConfig
    {
        public static WorkersConfig Default => new WorkersConfig();
    }
}
