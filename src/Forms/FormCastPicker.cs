/*
 * A modal dialog that picks the cast member in charge from M_STAFF in a drop-down. Only with
 * allowNone does it put 「（なし）」 (ID 0) first; currentStaffId is selected at the start.
 * Confirming sets SelectedStaffId and SelectedStaffName and returns OK.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 担当キャスト選択ダイアログ
    /// </summary>
    public class FormCastPicker : Form
    {
        /// <summary>
        /// Bound to the staff DataTable; a SelectedIndex of -1 means nothing is chosen, which the
        /// OK button refuses.
        /// </summary>
        private readonly ComboBoxEx _cbStaff;

        /// <summary>選択されたスタッフID（なし=0）</summary>
        public int SelectedStaffId { get; private set; }

        /// <summary>選択されたスタッフ名（なし=空文字）</summary>
        public string SelectedStaffName { get; private set; } = string.Empty;

        public FormCastPicker(string title, bool allowNone, int currentStaffId)
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            BackColor = Color.FromArgb(173, 164, 156);
            ClientSize = new Size(640, 260);
            Font = new Font("メイリオ", 14F, FontStyle.Bold);

            // タイトル
            Controls.Add(new Label
            {
                Dock = DockStyle.Top,
                Height = 50,
                BackColor = Color.FromArgb(65, 72, 76),
                ForeColor = Color.WhiteSmoke,
                Text = title,
                TextAlign = ContentAlignment.MiddleCenter,
            });

            // スタッフ一覧（なし を許可する場合は先頭に追加）
            DataTable dt = DataAccess.Select("SELECT ID, NAME FROM M_STAFF WHERE DELETE_FLG = 0 ORDER BY ID", "");
            // These two lines make sure ID and NAME exist before the none row is filled and before
            // the combo binds DisplayMember and ValueMember to them.
            if (!dt.Columns.Contains("ID")) dt.Columns.Add("ID", typeof(long));
            if (!dt.Columns.Contains("NAME")) dt.Columns.Add("NAME", typeof(string));
            if (allowNone)
            {
                DataRow none = dt.NewRow();
                // ID 0 stands for "none"; confirming it yields SelectedStaffId 0 and an empty
                // SelectedStaffName.
                none["ID"] = 0;
                none["NAME"] = "（なし）";
                dt.Rows.InsertAt(none, 0);
            }

            _cbStaff = new ComboBoxEx
            {
                Location = new Point(40, 90),
                Size = new Size(560, 40),
                DropDownStyle = ComboBoxStyle.DropDownList,
                DisplayMember = "NAME",
                ValueMember = "ID",
            };
            Controls.Add(_cbStaff);
            _cbStaff.DataSource = dt;
            // Binding a data source selects the first item, so the index is reset here. If the
            // loop below finds no match, the combo stays empty.
            _cbStaff.SelectedIndex = -1;
            // 現在の担当を初期選択
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // An ID of 0 can only match when allowNone is set. For example, allowNone true
                // with currentStaffId 0 selects index 0, "（なし）". The loop does not stop early, so
                // the last matching row wins.
                if (dt.Rows[i]["ID"].ToString().ToInt32() == currentStaffId && (currentStaffId != 0 || allowNone))
                {
                    _cbStaff.SelectedIndex = i;
                }
            }

            var btnOk = new ButtonEx { Text = "決 定", Location = new Point(40, 170), Size = new Size(260, 64), BackColor = Color.FromArgb(46, 117, 182), ForeColor = Color.White };
            btnOk.Click += (s, e) =>
            {
                // なし不可の場合は選択必須
                if (_cbStaff.SelectedIndex < 0)
                {
                    // This also applies with allowNone when currentStaffId was not found, since
                    // the none row is not preselected in that case.
                    FormMessageBox.Show("担当キャストを選択してください。", MessageBoxIcon.Warning);
                    return;
                }
                // The combo is bound to a DataTable, so the selected item is a DataRowView.
                DataRowView row = (DataRowView)_cbStaff.SelectedItem;
                SelectedStaffId = row["ID"].ToString().ToInt32();
                SelectedStaffName = SelectedStaffId == 0 ? string.Empty : row["NAME"].ToString();
                // Setting DialogResult closes the modal dialog and returns OK to the caller.
                DialogResult = DialogResult.OK;
            };
            Controls.Add(btnOk);

            var btnCancel = new ButtonEx { Text = "戻 る", Location = new Point(340, 170), Size = new Size(260, 64), BackColor = Color.FromArgb(110, 110, 110), ForeColor = Color.White };
            // With ControlBox off, this button is the on-screen way to leave. The Selected
            // properties keep their earlier values.
            btnCancel.Click += (s, e) => DialogResult = DialogResult.Cancel;
            Controls.Add(btnCancel);
        }
    }
}
