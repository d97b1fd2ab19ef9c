/*
 * Shows a modal, fixed-size notice with a heading, two centered text lines and one button that
 * opens a web page in the default handler. Two static entry points build the form for an
 * unsupported version or an expired trial. Each one switches the shared LocalizationManager
 * language to the requested one, looks up its strings, shows the dialog and restores the previous
 * language afterwards. The constructor creates the controls and LayoutControls places them at
 * fixed coordinates. The button only opens the link and does not close the window, so the dialog
 * ends when the user closes it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace sytevik
{
    internal sealed class BlockingMessageForm : Form
    {
        private readonly Label _lblTitle;
        private readonly Label _lblMessageLine1;
        private readonly Label _lblMessageLine2;
        private readonly Button _btnAction;
        private readonly Panel _contentPanel;
        /// <summary>
        /// Target of the action button; the constructor turns null into an empty string, which
        /// OpenLink treats as nothing to open.
        /// </summary>
        private readonly string _linkUrl = "";

        public BlockingMessageForm(
            string title,
            string messageLine1,
            string messageLine2,
            string actionButtonText,
            string linkUrl)
        {
            _linkUrl = linkUrl ?? "";

            Text = title;
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = true;

            ClientSize = new Size(760, 320);
            Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);

            AutoScaleMode = AutoScaleMode.Font;

            BackColor = Color.FromArgb(255, 232, 205);

            // The panel fills the client area and takes the form's background colour, so the
            // dialog reads as one surface.
            _contentPanel = new Panel
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(24),
                BackColor = BackColor
            };

            _lblTitle = new Label
            {
                AutoSize = false,
                Text = title,
                Font = new Font("Segoe UI", 19F, FontStyle.Bold, GraphicsUnit.Point),
                ForeColor = Color.FromArgb(17, 27, 33),
                TextAlign = ContentAlignment.MiddleCenter
            };

            _lblMessageLine1 = new Label
            {
                AutoSize = false,
                Text = messageLine1,
                Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point),
                ForeColor = Color.FromArgb(17, 27, 33),
                TextAlign = ContentAlignment.MiddleCenter
            };

            _lblMessageLine2 = new Label
            {
                AutoSize = false,
                Text = messageLine2,
                Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point),
                ForeColor = Color.FromArgb(17, 27, 33),
                TextAlign = ContentAlignment.MiddleCenter
            };

            _btnAction = new Button
            {
                Text = actionButtonText,
                Width = 180,
                Height = 44,
                BackColor = Color.FromArgb(196, 238, 190),
                FlatStyle = FlatStyle.Flat,
                ForeColor = Color.FromArgb(20, 60, 20),
                TabStop = true
            };

            _btnAction.FlatAppearance.BorderColor = Color.FromArgb(130, 190, 130);
            _btnAction.FlatAppearance.BorderSize = 1;
            _btnAction.Click += BtnAction_Click;

            // The labels and button sit inside the panel, and LayoutControls gives each one
            // absolute bounds, so the panel's Padding does not shift them.
            Controls.Add(_contentPanel);
            _contentPanel.Controls.Add(_btnAction);
            _contentPanel.Controls.Add(_lblMessageLine2);
            _contentPanel.Controls.Add(_lblMessageLine1);
            _contentPanel.Controls.Add(_lblTitle);

            LayoutControls();
        }

        public static void ShowUnsupportedVersionDialog(
            AppLanguage language,
            IWin32Window? owner = null)
        {
            AppLanguage previousLanguage = LocalizationManager.CurrentLanguage;

            try
            {
                // The language is set before the lookups below so every string comes from the
                // requested language; the finally block puts the previous language back even if
                // showing the dialog throws.
                LocalizationManager.CurrentLanguage = language;

                using BlockingMessageForm form = new BlockingMessageForm(
                    LocalizationManager.T("blocking.unsupported.windowTitle"),
                    LocalizationManager.T("blocking.unsupported.line1"),
                    LocalizationManager.T("blocking.unsupported.line2"),
                    LocalizationManager.T("blocking.unsupported.button"),
                    "https://sytevik.example"
                );

                // The heading uses its own key, replacing the windowTitle text that the
                // constructor put in both the caption and this label.
                form._lblTitle.Text = LocalizationManager.T("blocking.unsupported.title");

                // Without an owner the dialog is still modal and, through StartPosition, still
                // centered on the screen.
                if (owner is null)
                    form.ShowDialog();
                else
                    form.ShowDialog(owner);
            }
            finally
            {
                LocalizationManager.CurrentLanguage = previousLanguage;
            }
        }

        public static void ShowTrialExpiredDialog(
            AppLanguage language,
            IWin32Window? owner = null)
        {
            AppLanguage previousLanguage = LocalizationManager.CurrentLanguage;

            try
            {
                // Same language swap as the unsupported-version dialog, with the trial-expired
                // keys and link.
                LocalizationManager.CurrentLanguage = language;

                using BlockingMessageForm form = new BlockingMessageForm(
                    LocalizationManager.T("blocking.trialExpired.windowTitle"),
                    LocalizationManager.T("blocking.trialExpired.line1"),
                    LocalizationManager.T("blocking.trialExpired.line2"),
                    LocalizationManager.T("blocking.trialExpired.button"),
                    "https://sytevik.example/buylicense"
                );

                form._lblTitle.Text = LocalizationManager.T("blocking.trialExpired.title");

                if (owner is null)
                    form.ShowDialog();
                else
                    form.ShowDialog(owner);
            }
            finally
            {
                LocalizationManager.CurrentLanguage = previousLanguage;
            }
        }

        private void LayoutControls()
        {
            // Leaves 24 pixels on each side to match the left offset: with the 760-wide client
            // area this gives 712, so the labels span 24 to 736.
            int contentWidth = ClientSize.Width - 48;

            _lblTitle.SetBounds(
                24,
                34,
                contentWidth,
                44
            );

            _lblMessageLine1.SetBounds(
                24,
                108,
                contentWidth,
                34
            );

            _lblMessageLine2.SetBounds(
                24,
                146,
                contentWidth,
                34
            );

            // Centers the button horizontally: (760 - 180) / 2 = 290.
            _btnAction.SetBounds(
                (ClientSize.Width - _btnAction.Width) / 2,
                225,
                _btnAction.Width,
                _btnAction.Height
            );
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Focusing in OnShown, after the form is visible, lets Enter or Space trigger the link
            // button right away.
            _btnAction.Focus();
        }

        private void BtnAction_Click(object? sender, EventArgs e)
        {
            OpenLink(_linkUrl);
        }

        private void OpenLink(string url)
        {
            // A blank URL, including the empty default, means the button does nothing.
            if (string.IsNullOrWhiteSpace(url))
                return;

            try
            {
                // UseShellExecute hands the URL to the shell, which opens it with the user's
                // default browser or handler.
                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch
            {
                // Intentionally ignored.
            }
        }
    }
}
