using System.Drawing;
using System.Windows.Forms;

namespace CydaVia
{
    /// <summary>
    /// The window: what the engine says, with the switch and the buttons below it.
    /// </summary>
    sealed class LogForm : Form
    {
        public readonly TextBox Box;
        public readonly CheckBox Startup;
        public readonly Button Connect, HideButton;

        /// <summary>
        /// While set, Show leaves the focus where it is.
        /// </summary>
        public bool NoFocus;

        protected override bool ShowWithoutActivation
        {
            get { return NoFocus; }
        }

        public LogForm(Icon icon)
        {
            Text = Words.Title;
            if (icon != null) Icon = icon;
            ClientSize = new Size(620, 360);
            MinimumSize = new Size(420, 240);

            Box = new TextBox();
            Box.Multiline = true;
            Box.ReadOnly = true;
            Box.ScrollBars = ScrollBars.Vertical;
            Box.BackColor = SystemColors.Window;
            Box.Dock = DockStyle.Fill;

            var bottom = new Panel();
            bottom.Dock = DockStyle.Bottom;
            bottom.Height = 40;

            Startup = new CheckBox();
            Startup.Text = "Start with Windows";
            Startup.AutoSize = true;
            Startup.Location = new Point(10, 11);

            HideButton = new Button();
            HideButton.Text = "Hide";
            HideButton.Size = new Size(80, 26);
            HideButton.Location = new Point(bottom.Width - 90, 7);
            HideButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;

            Connect = new Button();
            Connect.Text = "Connect to your account";
            Connect.Size = new Size(180, 26);
            Connect.Location = new Point(HideButton.Left - 190, 7);
            Connect.Anchor = AnchorStyles.Top | AnchorStyles.Right;

            bottom.Controls.Add(Startup);
            bottom.Controls.Add(Connect);
            bottom.Controls.Add(HideButton);
            Controls.Add(Box);
            Controls.Add(bottom);
        }
    }
}
