using System.Collections.ObjectModel;

namespace DalreTia.VM
{
    /// <summary>
    /// A tree item: a root for an indexed folder, or a leaf for a file beneath it.
    /// </summary>
    public class TvItem
    {
        public TvItem(string fullPath, string name)
        {
            FullPath = fullPath;
            Name = name;
            Children = new ObservableCollection<TvItem>();
        }

        public string FullPath { get; private set; }
        public string Name { get; private set; }
        public ObservableCollection<TvItem> Children { get; private set; }
    }
}
