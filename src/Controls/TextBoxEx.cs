/*
 * The text box that the entry screens place; it adds nothing to the standard TextBox.
 */
using System.Windows.Forms;

namespace ObtaFen.Net.Controls
{
    public class TextBoxEx : TextBox
    {
    }
}
