using System.Windows.Forms;

namespace MS.RecordPlaybackFramework.RpfNativeCodeGenerator
{
    /// <summary>
    /// Sets the text of a status strip from another thread.
    /// </summary>
    internal delegate void SetStatusBarTextDelegate(StatusStrip control, string text);

    /// <summary>
    /// Steps or closes the database progress dialog from another thread.
    /// </summary>
    internal delegate void ProgressBarDelegate();

    /// <summary>
    /// Shows the state of the local resource keys database in the generator's dialog.
    /// </summary>
    internal delegate void SetResourceKeysDatabaseInfoDelegate(UICodeGlobalizerForm form, bool ready);

    /// <summary>
    /// Closes the generator's dialog from its worker thread.
    /// </summary>
    internal delegate void CloseDelegate();
}
