/*
 * Emits the full paths of created, deleted, renamed or changed files as observables, and is
 * disposable so the container can release it.
 */
using System;

namespace App.Interfaces
{
    public interface IFileSystemWatcherService : IDisposable
    {
        IObservable<string> Created { get; }

        IObservable<string> Deleted { get; }

        IObservable<string> Renamed { get; }

        IObservable<string> Changed { get; }
    }
}
