using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TWLBannerViewer.Tests
{
    public class InstallerTests
    {
        // インストーラと同じく、Install と Commit を一つの状態で呼ぶ (例 001_CustomAction/example と同じ)
        static void Commit(string culture, DialogResult answer, List<string> messages)
        {
            Ui.Run(() =>
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                CustomAction.Installer1 installer = new CustomAction.Installer1();
                IDictionary state = new Hashtable();
                installer.Context = new InstallContext();
                installer.Context.Parameters["name"] = "TWL Banner Viewer";
                installer.Context.Parameters["dir"] = AppDomain.CurrentDomain.BaseDirectory;
                installer.Install(state);
                installer.Commit(state);
            }, form => { messages.Add(form.Text + ": " + Ui.Text(form)); form.DialogResult = answer; });
        }

        // 起動中の TWL Banner Viewer.exe のプロセス
        static int[] Viewers()
        {
            return Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(p => p.All(char.IsDigit))
                .Where(p => { try { return File.ReadAllText("/proc/" + p + "/cmdline").Contains("TWL Banner Viewer.exe"); } catch (IOException) { return false; } })
                .Select(int.Parse).ToArray();
        }

        [Fact]
        public void CommitAsksInEnglishAndYesStartsTheViewer()
        {
            List<string> messages = new List<string>();
            int[] before = Viewers();
            Commit("en-US", DialogResult.Yes, messages);

            int[] started = new int[0];
            for (int i = 0; i < 100 && started.Length == 0; i++, Thread.Sleep(100)) started = Viewers().Except(before).ToArray();
            foreach (int pid in started) Process.GetProcessById(pid).Kill();
            Assert.Equal(new[] { "Confirmation: Application was installed successfully. Do you want to start application now?" }, messages);
            Assert.NotEmpty(started);
        }

        [Fact]
        public void CommitAsksInJapaneseUnderJaJPAndNoStartsNothing()
        {
            List<string> messages = new List<string>();
            int[] before = Viewers();
            Commit("ja-JP", DialogResult.No, messages);

            Thread.Sleep(2000);
            Assert.Equal(new[] { "確認: インストールに成功しました。アプリケーションを起動させますか？" }, messages);
            Assert.Empty(Viewers().Except(before));
        }
    }
}
