using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Betting
{
    class DelayedMessage
    {
        public static DialogResult ShowDelayed(Form owner, uint seconds, string text, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK, 
            MessageBoxIcon icon = MessageBoxIcon.None)
        {
            Form form = new Form { Owner = owner, Size = new System.Drawing.Size(0, 0), StartPosition = FormStartPosition.CenterParent };
            int opened = Application.OpenForms.Count;
            bool shown = true;
            Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(delegate (Task task)
            {
                form.Close();
                // Mono does not tie its message box to the owner, so while it is still shown the
                // forms opened since, the message box among them, are closed as well.
                for (int i = Application.OpenForms.Count - 1; shown && i >= opened; i--)
                    Application.OpenForms[i].Close();
            }, TaskScheduler.FromCurrentSynchronizationContext());
            try
            {
                return MessageBox.Show(form, text, caption, buttons, icon);
            }
            finally
            {
                shown = false;
            }
        }
    }
}
