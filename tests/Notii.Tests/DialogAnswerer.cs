using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// WinForms under Mono share one display: run the tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Answers the modal forms and MessageBoxes (not the modeless ones) that an action opens on the test thread: a WinForms Timer ticks
/// inside their modal loop and hands each newly shown form to the next answer, again each tick until the
/// answer returns true or the form closes (an answer may read, set and close the form).
public static class DialogAnswerer
{
    /// Runs action; returns the text (TextOf) of each form that opened, in order.
    public static List<string> Run(Action action, params Func<Form, bool>[] answers)
    {
        var texts = new List<string>();
        // Forms open before the action are never answered.
        var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
        var queue = new Queue<Func<Form, bool>>(answers);
        Form current = null;
        Exception error = null;
        // A WinForms Timer ticks through the message loop of a modal dialog or MessageBox, so
        // answers run while action is blocked in ShowDialog.
        var timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            try
            {
                // The form closed by itself or by its answer: drop that answer even if it returned
                // false.
                if (current != null && (current.IsDisposed || !current.Visible)) { queue.Dequeue(); current = null; }
                if (current == null)
                {
                    current = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && !seen.Contains(f));
                    if (current == null) return;
                    seen.Add(current);
                    texts.Add(TextOf(current));
                    // An unexpected form counts as an error; the catch closes it so the action can
                    // return.
                    if (queue.Count == 0) throw new InvalidOperationException("No answer for form: " + TextOf(current));
                }
                // False means the form is asked again on the next tick.
                if (queue.Peek()(current)) { queue.Dequeue(); current = null; }
            }
            catch (Exception ex)
            {
                // Only the first error is kept; it is thrown after action returns, not from inside
                // the modal loop.
                error = error ?? ex;
                current?.Close();
                current = null;
            }
        };
        timer.Start();
        try { action(); }
        finally { timer.Stop(); timer.Dispose(); }
        if (error != null) throw new InvalidOperationException("DialogAnswerer: " + error.Message, error);
        // Every answer must have met a form.
        Assert.True(queue.Count == 0, "Forms not opened for " + queue.Count + " answer(s); seen: " + string.Join(" | ", texts));
        return texts;
    }

    /// A MessageBox's message (Mono's MessageBoxForm keeps it in msgbox_text), else the form's Text.
    public static string TextOf(Form form)
    {
        // Ordinary forms have no such field and give their Text.
        FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        return field != null ? (string)field.GetValue(form) : form.Text;
    }

    /// An answer closing the form with a result (a MessageBox's button, a dialog's OK/Cancel).
    public static Func<Form, bool> Press(DialogResult result)
    {
        return form => { form.DialogResult = result; return true; };
    }
}
