// Stand-in for the terminal server's SDK (Terminal.Sdk), which no package registry serves.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Terminal.Sdk.Models;

namespace Terminal.Sdk.Interfaces
{
    public interface ITerminalService
    {
        void OnConfigUpdated<T>(Action<T> handler);

        Task UpdateAttributesAsync(IEnumerable<UpdateAttributeBody> attributes);
    }
}
