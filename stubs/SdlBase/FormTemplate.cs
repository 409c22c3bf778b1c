// Stands in for the desktop back office's base form (SdlBase.FormTemplate), from which its dialogs
// derive; the dialogs ask nothing of it beyond a Windows Forms Form.
using System.Windows.Forms;

namespace SdlBase
{
    /// <summary>
    /// The base of the back office's forms.
    /// </summary>
    public class FormTemplate : Form
    {
    }
}
