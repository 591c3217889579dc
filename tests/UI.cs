using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELLEVAN.Windows.Forms.Tests
{
    /// <summary>
    /// What a user does to the controls: show them on a form, press keys, answer the code's message boxes.
    /// </summary>
    static class UI
    {
        public static System.Windows.Forms.Form Show(params Control[] controls)
        {
            System.Windows.Forms.Form form = new System.Windows.Forms.Form();
            form.Controls.AddRange(controls);
            form.Show();
            // This lets Load and layout run before the test asserts.
            Application.DoEvents();
            return form;
        }

        /// <summary>Raises a protected On... event method of a control, as a key press or a scroll would.</summary>
        public static void Raise(Control control, string method, EventArgs e)
        {
            // The parameter type must equal e's type exactly. If no method matches, GetMethod
            // gives null and Invoke throws NullReferenceException.
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
                .Invoke(control, new object[] { e });
        }

        /// <summary>Runs the action; a modal form that it opens (the code's message box) is closed. Returns how many were closed.</summary>
        public static int AnswerMessageBoxes(Action action)
        {
            // This snapshot of the forms open beforehand means only forms opened by the action get
            // closed.
            List<System.Windows.Forms.Form> open = new List<System.Windows.Forms.Form>();
            foreach (System.Windows.Forms.Form f in Application.OpenForms)
            {
                open.Add(f);
            }
            int closed = 0;
            // A Windows Forms timer ticks on the UI thread, so it still fires inside the modal
            // form's own message loop.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (System.Windows.Forms.Form f in Application.OpenForms)
                {
                    if (!open.Contains(f) && f.Modal)
                    {
                        closed++;
                        f.Close();
                        // Closing a form changes OpenForms, so each tick closes one form and stops
                        // enumerating.
                        break;
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Disposing stops the timer, so it cannot close forms opened after the action.
                timer.Dispose();
            }
            return closed;
        }
    }
}
