// Stand-in for the host program's dialog frame (Sysworx.Forms): a form that shows one body
// control above an OK and a Cancel button and lets the body decide whether a button closes it.
using System;
using System.Windows.Forms;

namespace Sysworx.Forms
{
    public interface IModalDialogControl
    {
        bool OkEnabled { get; }
        event EventHandler OkEnabledChanged;

        /// <summary>
        /// Called when OK or Cancel is pressed; the dialog closes with result only when it returns true.
        /// </summary>
        bool OnDialogClose(ref DialogResult result);
    }

    public class ModalDialog : Form
    {
        private Control m_mainControl;
        private readonly Button m_okButton = new Button { Text = "OK" };
        private readonly Button m_cancelButton = new Button { Text = "Cancel" };

        public ModalDialog()
        {
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(m_cancelButton);
            buttons.Controls.Add(m_okButton);
            Controls.Add(buttons);
            AcceptButton = m_okButton;
            CancelButton = m_cancelButton;
            m_cancelButton.DialogResult = DialogResult.None;
            m_okButton.Click += (s, e) => Press(DialogResult.OK);
            m_cancelButton.Click += (s, e) => Press(DialogResult.Cancel);
        }

        public Control MainControl
        {
            get => m_mainControl;
            set
            {
                m_mainControl = value;
                value.Dock = DockStyle.Fill;
                Controls.Add(value);
                value.BringToFront();
                IModalDialogControl body = (IModalDialogControl)value;
                body.OkEnabledChanged += (s, e) => m_okButton.Enabled = body.OkEnabled;
                m_okButton.Enabled = body.OkEnabled;
            }
        }

        private void Press(DialogResult result)
        {
            if (((IModalDialogControl)m_mainControl).OnDialogClose(ref result))
            {
                DialogResult = result;
                Close();
            }
        }
    }
}
