using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;

namespace DalreTia.VM
{
    /// <summary>
    /// The explorer's view model: indexes data folders in a SQLite database, shows them as a tree
    /// and searches the indexed files. Work on the index runs on worker threads; bound collections
    /// and the view's events are touched on the UI thread only, through Execute.OnUIThread.
    /// </summary>
    public class SfmVM : IVisualFeedback
    {
        // One index per user, created on first use.
        private static readonly string DbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalreTia", "sfmexplorer.sqlite");

        public event AdornerRequiredHandler AdornerRequiredEvent;
        public event BackgroundWorkHandler BackgroundWorkEvent;

        public ObservableCollection<TvItem> TvRoots { get; private set; }
        public ObservableCollection<SfmData> SearchResults { get; private set; }

        // Bound two-way to the date pickers; a search takes the files last written from the start
        // of StartDate to the end of EndDate.
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// The control hands over the host name and itself; the index is the same for every host.
        /// </summary>
        public SfmVM(string hosttype, SfmExplorer view)
        {
            TvRoots = new ObservableCollection<TvItem>();
            SearchResults = new ObservableCollection<SfmData>();
            // The data files count time from the start of Unix time.
            StartDate = new DateTime(1970, 1, 1);
            EndDate = DateTime.Today;

            // Fills the tree from the index: a root per folder, a leaf per file.
            RunInBackground(AdornerClient.eFileExplorer, () =>
            {
                using (var conn = Open())
                {
                    using (var reader = Command(conn, "SELECT Path FROM Folders ORDER BY Path").ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string folder = reader.GetString(0);
                            Execute.OnUIThread(() => TvRoots.Add(new TvItem(folder, folder)));
                        }
                    }
                    using (var reader = Command(conn, "SELECT Path, Id FROM Files ORDER BY Path").ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            FileChanged(reader.GetString(0), true, (int)reader.GetInt64(1));
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Asks for a folder, then records it and every file beneath it, and shows it as a new root.
        /// A folder already in the index fails its insert and adds nothing.
        /// </summary>
        public void AddFolder()
        {
            string folder;
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                folder = dialog.SelectedPath;
            }

            RunInBackground(AdornerClient.eFileExplorer, () =>
            {
                string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
                using (var conn = Open())
                using (var transaction = conn.BeginTransaction())
                {
                    Command(conn, "INSERT INTO Folders (Path) VALUES (@p0)", folder).ExecuteNonQuery();
                    long folderId = conn.LastInsertRowId;
                    foreach (string file in files)
                    {
                        Command(conn, "INSERT INTO Files (FolderId, Path, LastWrite) VALUES (@p0, @p1, @p2)", folderId, file, File.GetLastWriteTime(file).Ticks).ExecuteNonQuery();
                    }
                    transaction.Commit();
                }

                Execute.OnUIThread(() => TvRoots.Add(new TvItem(folder, folder)));
                foreach (string file in files)
                {
                    FileChanged(file, true);
                }
            });
        }

        /// <summary>
        /// Takes a root folder and its files out of the index and the tree; any other item, or
        /// none, changes nothing.
        /// </summary>
        public void RmFolder(TvItem item)
        {
            if (null == item || !TvRoots.Contains(item))
            {
                return;
            }

            using (var conn = Open())
            {
                Command(conn, "DELETE FROM Files WHERE FolderId IN (SELECT Id FROM Folders WHERE Path = @p0); DELETE FROM Folders WHERE Path = @p0", item.FullPath).ExecuteNonQuery();
            }
            TvRoots.Remove(item);
        }

        /// <summary>
        /// Empties the index, the tree and the search results.
        /// </summary>
        public void NukeDB()
        {
            using (var conn = Open())
            {
                Command(conn, "DELETE FROM Files; DELETE FROM Folders").ExecuteNonQuery();
            }
            TvRoots.Clear();
            SearchResults.Clear();
        }

        /// <summary>
        /// Replaces the results with the indexed files whose path contains the query, in any case
        /// (an empty query matches all), last written from StartDate to the end of EndDate.
        /// </summary>
        public void Search(string query)
        {
            long start = StartDate.Date.Ticks;
            long end = EndDate.Date.AddDays(1).Ticks;

            RunInBackground(AdornerClient.eSearchResults, () =>
            {
                var found = new List<SfmData>();
                using (var conn = Open())
                using (var reader = Command(conn, "SELECT Path FROM Files WHERE LastWrite >= @p0 AND LastWrite < @p1 ORDER BY Path", start, end).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string path = reader.GetString(0);
                        if (path.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            found.Add(new SfmData { FileName = path });
                        }
                    }
                }

                Execute.OnUIThread(() =>
                {
                    SearchResults.Clear();
                    foreach (var row in found)
                    {
                        SearchResults.Add(row);
                    }
                });
            });
        }

        /// <summary>
        /// Puts a file's leaf under the root of the folder that holds it, or takes it out when added
        /// is false. Safe to call from any thread.
        /// </summary>
        public void FileChanged(string path, bool added, int id = -1)
        {
            Execute.OnUIThread(() =>
            {
                TvItem root = TvRoots.FirstOrDefault(r => path.StartsWith(r.FullPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase));
                if (null == root)
                {
                    return;
                }

                if (added)
                {
                    root.Children.Add(new TvItem(path, path.Substring(root.FullPath.Length).TrimStart(Path.DirectorySeparatorChar)));
                }
                else
                {
                    root.Children.Remove(root.Children.FirstOrDefault(c => c.FullPath == path));
                }
            });
        }

        /// <summary>
        /// Runs work on a worker thread between BackgroundWorkEvent(true) and (false), then asks
        /// the view to adorn the client. The end is reported through the UI thread's queue, after
        /// the collection changes that the work queued there.
        /// </summary>
        private void RunInBackground(AdornerClient client, Action work)
        {
            RaiseBackgroundWork(true);
            var thread = new Thread(() =>
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    // A worker's exception would end the host program.
                    System.Diagnostics.Trace.WriteLine("SfmVM: " + e.Message);
                }

                Execute.OnUIThread(() =>
                {
                    RaiseBackgroundWork(false);
                    if (null != AdornerRequiredEvent)
                    {
                        AdornerRequiredEvent(client);
                    }
                });
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private void RaiseBackgroundWork(bool working)
        {
            if (null != BackgroundWorkEvent)
            {
                BackgroundWorkEvent(working);
            }
        }

        private static SQLiteConnection Open()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DbPath));
            var conn = new SQLiteConnection("Data Source=" + DbPath);
            conn.Open();
            Command(conn, "CREATE TABLE IF NOT EXISTS Folders (Id INTEGER PRIMARY KEY, Path TEXT NOT NULL UNIQUE);" +
                          "CREATE TABLE IF NOT EXISTS Files (Id INTEGER PRIMARY KEY, FolderId INTEGER NOT NULL, Path TEXT NOT NULL, LastWrite INTEGER NOT NULL)").ExecuteNonQuery();
            return conn;
        }

        // Values are bound as the parameters @p0, @p1, ... in order.
        private static SQLiteCommand Command(SQLiteConnection conn, string sql, params object[] values)
        {
            var command = new SQLiteCommand(sql, conn);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return command;
        }
    }
}
