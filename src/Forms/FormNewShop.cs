/*
 * First-run shop setup. It is the shop maintenance screen itself; when a save closes it with OK,
 * the saved shop's ID is written to the registry (SHOP_ID) and to CommonProperties.ShopID, since
 * the main form does not read the registry again after this dialog.
 */
using System.Windows.Forms;
using ObtaFen.Net.Classes;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 初回起動時の店舗登録フォーム
    /// </summary>
    public class FormNewShop : FormShopMaintenance
    {
        public FormNewShop()
        {
            Text = "新規店舗登録";
            FormClosed += (s, e) =>
            {
                // 保存されなかった場合は次回起動時に再度表示する
                if (DialogResult != DialogResult.OK) return;
                string id = DataAccess.SelectOne("SELECT ID FROM M_SHOP ORDER BY ID LIMIT 1", CommonProperties.MasterDatabase);
                if (string.IsNullOrEmpty(id)) return;
                Functions.SetRegistry("SHOP_ID", id);
                CommonProperties.ShopID = id;
            };
        }
    }
}
