/*
 * Installer class that the installation engine runs at each stage; every override first calls the
 * base Installer and reads "name" and "dir" from Context.Parameters. Only Commit does more: it
 * picks Japanese or English prompt text from the current UI culture, asks a Yes/No question, and
 * on Yes starts an executable inside dir.
 */
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using System.Configuration.Install;

namespace CustomAction
{
	/// <summary>
	/// RunInstaller(true) lets installer tools find and run this class.
	/// </summary>
	[System.ComponentModel.RunInstaller(true)]
	public class Installer1 : System.Configuration.Install.Installer
	{
		~Installer1()
		{
		}

		public override void Install(IDictionary stateSaver)
		{
			// Base work runs before this class reads its parameters.
			base.Install(stateSaver);

			string name = Context.Parameters["name"];
			string dir = Context.Parameters["dir"];
		}

		public override void Commit(IDictionary savedState)
		{
			base.Commit(savedState);

			string name = Context.Parameters["name"];
			string dir = Context.Parameters["dir"];

			// 確認メッセーボックスの文言
			string displayMessage_Ja = "インストールに成功しました。アプリケーションを起動させますか？";
			string displayMessage_En = "Application was installed successfully. Do you want to start application now?";
			string displayMessage = "";

			// 確認メッセージボックスのタイトルの文言
			string titleMessage_Ja = "確認";
			string titleMessage_En = "Confirmation";
			string titleMessage = "";
			
			// 使用言語の判別
			System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentUICulture;
			// Only an exact "ja-JP" match gets Japanese; "ja" or "en-US" both get English.
			if ("ja-JP" == ci.Name)
			{
				// 日本語
				displayMessage = displayMessage_Ja;
				titleMessage = titleMessage_Ja;
			}
			else
			{
				// 英語
				displayMessage = displayMessage_En;
				titleMessage = titleMessage_En;
			}

			// 「はい」が選択された場合、TWL Banner Viewer を起動
			if (DialogResult.Yes == MessageBox.Show(
				displayMessage,				// 表示メッセージ
				titleMessage,				// ダイアログボックスのタイトル 
				MessageBoxButtons.YesNo,	// ダイアログボックスに表示するボタン 
				MessageBoxIcon.Question		// ダイアログボックスに表示するアイコン
				))
			{
				// The file name is joined to dir, so dir must be the installed folder.
				string pass = System.IO.Path.Combine(dir, "TWL Banner Viewer.exe");
				System.Diagnostics.Process.Start(pass);
			}
		}

		public override void Rollback(IDictionary savedState)
		{
			// Base rollback undoes the installation first.
			base.Rollback(savedState);

			string name = Context.Parameters["name"];
			string dir = Context.Parameters["dir"];
		}

		public override void Uninstall(IDictionary savedState)
		{
			base.Uninstall(savedState);

			string name = Context.Parameters["name"];
			string dir = Context.Parameters["dir"];
		}

		public Installer1()
		{
		}
	}
}
