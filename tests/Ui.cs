/*
 * Runs WinForms test code on its own STA thread and answers each modal dialog from a queue of
 * steps. Reflection helpers reach the private fields and handlers of the forms under test. Run
 * polls with a timer, takes the newest visible form not yet tagged, tags it and posts the next
 * step to it. The other helpers build such steps or work controls. The first error from the body
 * or a step is rethrown after the thread ends, and every step must have been used.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// WinForms のテストは一つずつ (モーダルダイアログとフォームの静的な状態を共有するため)
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TWLBannerViewer.Tests
{
    // テスト補助: STA スレッドで操作を行い、開くモーダルダイアログに順に答える
    static class Ui
    {
        /// <summary>
        /// Static is included so Field can read Form1's static messageText with a null target.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        // body を STA スレッドで実行する。モーダルダイアログが開くたび、steps の次の一つがそれに答える
        public static void Run(Action body, params Action<Form>[] steps)
        {
            Exception error = null;
            int next = 0;
            Thread thread = new Thread(() =>
            {
                // A Windows Forms timer ticks on this thread's message loop, such as the one each
                // modal dialog runs.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // The tag marks a form that already has its step, so each dialog is answered
                    // once however many ticks see it. LastOrDefault takes the last visible one in
                    // OpenForms.
                    Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Tag == null);
                    if (form == null) return;
                    form.Tag = "answered";
                    // Once the steps run out, any further dialog gets a step that throws, naming
                    // its title and message text.
                    Action<Form> step = next < steps.Length ? steps[next++] : f => { throw new Exception("unexpected dialog: " + f.Text + " " + Text(f)); };
                    //答えの中でさらにダイアログが開いてもタイマーが動くよう、後で実行する
                    form.BeginInvoke((Action)(() =>
                    {
                        try { step(form); }
                        catch (Exception ex)
                        {
                            error = error ?? ex;
                            // Cancel closes the failing dialog so its modal loop returns and the
                            // run can end, and only the first error is kept.
                            form.DialogResult = DialogResult.Cancel;
                        }
                    }));
                };
                timer.Start();
                try { body(); }
                catch (Exception ex) { error = error ?? ex; }
                timer.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Fails if the thread is still running after two minutes, as when a dialog gets no
            // answer.
            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "the UI did not finish");
            if (error != null) throw new Exception("UI failed", error);
            // Every step must have been given to a dialog, so a dialog that never opened fails the
            // test.
            Assert.Equal(steps.Length, next);
        }

        // メッセージボックスの本文
        public static string Text(Form form)
        {
            FieldInfo text = form.GetType().GetField("msgbox_text", Any);
            return text == null ? "" : (string)text.GetValue(form);
        }

        // メッセージボックスに答え、その本文を messages に残す
        public static Action<Form> Message(DialogResult answer, System.Collections.Generic.List<string> messages)
        {
            return form => { messages.Add(Text(form)); form.DialogResult = answer; };
        }

        // Form1 のメッセージ番号 msgNo の文言
        public static string MessageText(int msgNo)
        {
            return ((string[])Field(typeof(TWL_Banner_Viewer.Form1), null, "messageText"))[msgNo];
        }

        // ファイルダイアログ (Mono) にファイル名を入れて開く/保存する
        public static Action<Form> File(string path)
        {
            return form =>
            {
                // The Mono file dialog form keeps its FileDialog in owner. The name box and button
                // are private fields of FileDialog itself, so that type is passed rather than the
                // runtime type.
                object dialog = Field(form.GetType(), form, "owner");
                ((ComboBox)Field(typeof(FileDialog), dialog, "fileNameComboBox")).Text = path;
                ((Button)Field(typeof(FileDialog), dialog, "openSaveButton")).PerformClick();
            };
        }

        public static object Field(Type type, object target, string name)
        {
            // GetField finds private fields only on the type given, not on its base classes, so
            // callers pass the declaring type. An unknown name makes GetField return null, and
            // GetValue then throws NullReferenceException.
            return type.GetField(name, Any).GetValue(target);
        }

        // 非公開のメソッド (イベントハンドラ) を呼ぶ
        public static void Call(object target, string method, params object[] args)
        {
            // Reflection wraps whatever the handler throws, so the inner exception is rethrown and
            // the test sees the handler's own exception.
            try { target.GetType().GetMethod(method, Any).Invoke(target, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        // メニュー項目などをクリックする
        public static void Click(object target, string item)
        {
            ((ToolStripItem)Field(target.GetType(), target, item)).PerformClick();
        }

        // handler にファイルをドロップする
        public static void Drop(object target, string handler, string path)
        {
            // The target is passed as the sender, with the path as the only entry of a FileDrop
            // data object.
            Call(target, handler, target, new DragEventArgs(new DataObject(DataFormats.FileDrop, new string[] { path }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        }
    }
}
