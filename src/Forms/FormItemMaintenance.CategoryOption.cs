/*
 * The entries of the category, hourly-plan and cast-fee combo boxes: an id and the name shown.
 */
namespace ObtaFen.Net.Forms
{
    public partial class FormItemMaintenance
    {
        public class CategoryOption
        {
            public int Id { get; set; }

            public string Name { get; set; }

            public override string ToString() => Name;
        }
    }
}
