using System;
using System.Drawing;
using System.Windows.Forms;

namespace sytevik
{
    /// <summary>
    /// Asks which pages to print: all, the current page or a range. A range is checked against
    /// 1..totalPages before OK closes the dialog.
    /// </summary>
    internal sealed class PrintRangeForm : Form
    {
        public enum PrintMode
        {
            AllMessages,
            CurrentPage,
            PageRange
        }

        private readonly int _totalPages;
        private readonly RadioButton _rbAll;
        private readonly RadioButton _rbCurrentPage;
        private readonly RadioButton _rbPageRange;
        private readonly TextBox _txtFrom;
        private readonly TextBox _txtTo;

        public PrintMode SelectedMode { get; private set; } = PrintMode.AllMessages;
        public int FromPage { get; private set; }
        public int ToPage { get; private set; }

        public PrintRangeForm(int currentPage, int totalPages)
        {
            _totalPages = totalPages;

            Text = LocalizationManager.T("print.title");
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(440, 230);
            Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);

            _rbAll = new RadioButton { Name = "rbAll", Text = LocalizationManager.T("print.allMessages"), Checked = true, AutoSize = true };
            _rbCurrentPage = new RadioButton { Name = "rbCurrentPage", Text = LocalizationManager.T("print.currentPage"), AutoSize = true };
            _rbPageRange = new RadioButton { Name = "rbPageRange", Text = LocalizationManager.T("print.pageRange"), AutoSize = true };

            Label lblCurrentPage = new Label
            {
                Text = LocalizationManager.T("print.currentPageLabel") + " " + currentPage.ToString(),
                AutoSize = true
            };

            Label lblFrom = new Label { Text = LocalizationManager.T("print.from"), AutoSize = true };
            Label lblTo = new Label { Text = LocalizationManager.T("print.to"), AutoSize = true };
            _txtFrom = new TextBox { Name = "txtFrom", Text = "1", Width = 60 };
            _txtTo = new TextBox { Name = "txtTo", Text = totalPages.ToString(), Width = 60 };

            Button btnOk = new Button { Name = "btnOk", Text = LocalizationManager.T("print.ok"), Width = 100, Height = 34 };
            Button btnCancel = new Button
            {
                Name = "btnCancel",
                Text = LocalizationManager.T("print.cancel"),
                Width = 100,
                Height = 34,
                DialogResult = DialogResult.Cancel
            };

            btnOk.Click += BtnOk_Click;
            AcceptButton = btnOk;
            CancelButton = btnCancel;

            _rbAll.Location = new Point(24, 20);
            _rbCurrentPage.Location = new Point(24, 54);
            lblCurrentPage.Location = new Point(240, 56);
            _rbPageRange.Location = new Point(24, 88);
            lblFrom.Location = new Point(44, 125);
            _txtFrom.Location = new Point(110, 122);
            lblTo.Location = new Point(190, 125);
            _txtTo.Location = new Point(230, 122);
            btnOk.Location = new Point(210, 176);
            btnCancel.Location = new Point(320, 176);

            Controls.AddRange(new Control[]
            {
                _rbAll, _rbCurrentPage, lblCurrentPage, _rbPageRange,
                lblFrom, _txtFrom, lblTo, _txtTo, btnOk, btnCancel
            });
        }

        private void BtnOk_Click(object? sender, EventArgs e)
        {
            if (_rbPageRange.Checked)
            {
                if (!int.TryParse(_txtFrom.Text.Trim(), out int fromPage) ||
                    !int.TryParse(_txtTo.Text.Trim(), out int toPage))
                {
                    MessageBox.Show(this, LocalizationManager.T("print.invalidPageNumbers"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (fromPage < 1 || toPage > _totalPages || fromPage > toPage)
                {
                    MessageBox.Show(this, LocalizationManager.T("print.invalidPageRange"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                SelectedMode = PrintMode.PageRange;
                FromPage = fromPage;
                ToPage = toPage;
            }
            else
            {
                SelectedMode = _rbCurrentPage.Checked ? PrintMode.CurrentPage : PrintMode.AllMessages;
            }

            DialogResult = DialogResult.OK;
        }
    }
}
