namespace DalreTia.VM
{
    public enum AdornerClient
    {
        /// <summary>
        /// These values are passed to OnAdornerRequired, which only maps these two to a view
        /// element.
        /// </summary>
        eFileExplorer = 528,
        eSearchResults = 529
    };

    public delegate void AdornerRequiredHandler(AdornerClient client);
    public delegate void BackgroundWorkHandler(bool working);

    // interface with the view, to create a visual feedback system
    internal interface IVisualFeedback
    {
        event AdornerRequiredHandler AdornerRequiredEvent;
        event BackgroundWorkHandler BackgroundWorkEvent;

        // VM send ID to View so new content can be selected
        void FileChanged(string path, bool added, int id = -1);
    }
}
