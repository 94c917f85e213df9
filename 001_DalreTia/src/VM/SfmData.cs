namespace DalreTia.VM
{
    /// <summary>
    /// A search result row; FileName holds the file's full path, which is handed to the host.
    /// </summary>
    public class SfmData
    {
        public string FileName { get; set; }
    }
}
