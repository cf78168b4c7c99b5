/*
 * Turns file system events in a folder into Rx streams of full paths. The abstract base attaches a
 * FileSystemWatcher to the given folder and forwards its created, deleted, changed and renamed
 * events into subjects. The four subclasses only pick the folder: updater paths, the configured
 * plugins folder or the Windows services path. Changed merges all four streams, so a subscriber to
 * it sees every kind of event.
 */
using App.Interfaces;
using System;
using System.IO;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;

namespace App.Services
{
    public class UpdaterFolderWatcherService: FileSystemWatcherService, IFileSystemWatcherService
    {
        public UpdaterFolderWatcherService(IUpdaterPathService updaterPathService)
            :base(updaterPathService.ServiceFolderPath)
        {

        }
    }

    public class ComponentsUpdaterFolderWatcherService : FileSystemWatcherService, IFileSystemWatcherService
    {
        public ComponentsUpdaterFolderWatcherService(IUpdaterPathService updaterPathService)
            : base(updaterPathService.ComponentsUpdaterPath)
        {

        }
    }

    public class IikoPluginsFolderWatcherService : FileSystemWatcherService, IFileSystemWatcherService
    {
        /// <summary>
        /// The folder is read from the configuration once, at construction; a later change to the
        /// configured path does not move this watcher.
        /// </summary>
        public IikoPluginsFolderWatcherService(IConfigurationService configurationService)
            : base(configurationService.Get().IikoPluginsFolderPath)
        {

        }
    }

    public class WindowsServicesFolderWatcherService : FileSystemWatcherService, IFileSystemWatcherService
    {
        public WindowsServicesFolderWatcherService(IWindowsServicePathService pathService)
            : base(pathService.WindowsServicesPath)
        {

        }
    }
    public abstract class FileSystemWatcherService : IFileSystemWatcherService
	{
		private readonly FileSystemWatcher _watcher;
		private readonly Subject<string> _created;
		private readonly Subject<string> _deleted;
		private readonly Subject<string> _changed;
		private readonly Subject<string> _renamed;

		public IObservable<string> Created => _created.AsObservable();
		public IObservable<string> Deleted => _deleted.AsObservable();
		public IObservable<string> Renamed => _renamed.AsObservable();

		public IObservable<string> Changed =>
			_changed
				.Merge(_created)
				.Merge(_deleted)
				.Merge(_renamed)
				.AsObservable();

		public FileSystemWatcherService(string path)
		{
			_created = new Subject<string>();
			_deleted = new Subject<string>();
			_changed = new Subject<string>();
			_renamed = new Subject<string>();

			// A blank or non-existent folder leaves _watcher null and the subjects silent, so
			// subscribers receive no events rather than an error.
			if (!string.IsNullOrWhiteSpace(path))
			{
                if(Directory.Exists(path))
                {

				    // The filter covers only file and directory names, so creations, deletions and
				    // renames are what get reported.
				    _watcher = new FileSystemWatcher(path)
				    {
				    	NotifyFilter = NotifyFilters.DirectoryName | NotifyFilters.FileName
				    };

				    Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(
				    	h => _watcher.Created += h,
				    	h => _watcher.Created -= h).Select(e => e.EventArgs.FullPath)
				    	.Subscribe(_ => _created.OnNext(_));

				    Observable
				    	.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(
				    		h => _watcher.Deleted += h,
				    		h => _watcher.Deleted -= h).Select(e => e.EventArgs.FullPath)
				    	.Subscribe(_ => _deleted.OnNext(_));

				    Observable
				    	.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(
				    		h => _watcher.Changed += h,
				    		h => _watcher.Changed -= h).Select(e => e.EventArgs.FullPath)
				    	.Subscribe(_ => _changed.OnNext(_));

				    // For renames FullPath is the new path; the old name is not passed on.
				    Observable
				    	.FromEventPattern<RenamedEventHandler, RenamedEventArgs>(
				    		h => _watcher.Renamed += h,
				    		h => _watcher.Renamed -= h).Select(e => e.EventArgs.FullPath)
				    	.Subscribe(_ => _renamed.OnNext(_));

				    // Events start only after all four handlers are attached, so none is lost
				    // between enabling and subscribing.
				    _watcher.EnableRaisingEvents = true;
                }

			}

		}


		public void Dispose()
		{
			_watcher?.Dispose();
			_created.Dispose();
			_deleted.Dispose();
			_changed.Dispose();
			_renamed.Dispose();
		}
	}
}
