// Stand-in for the maker's Axis.UI library: the save-file dialog settings the view service hands to the WPF dialog, written from its callers.
namespace Axis.UI.Mvvm
{
    public class SaveFileDialogSettings
    {
        public bool AddExtension { get; set; }
        public string Filter { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; set; }
        public bool OverwritePrompt { get; set; }
        public bool RestoreDirectory { get; set; }
        public string Title { get; set; }
        public bool ValidateNames { get; set; }
    }
}
