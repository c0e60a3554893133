/*
 * A grid column of "削除" buttons. FormMenu removes the order row whose button in the column
 * named DELETE is clicked.
 */
using System.Windows.Forms;

namespace ObtaFen.Net.Classes
{
    public class DeleteColumn : DataGridViewButtonColumn
    {
        public DeleteColumn()
        {
            Text = "削除";
            UseColumnTextForButtonValue = true;
            FlatStyle = FlatStyle.Flat;
        }
    }
}
