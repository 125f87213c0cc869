using System;
using System.Collections;
using System.Configuration.Install;

namespace CustomActionExample
{
    //////////////////////////////////////////////////////////////////////////////
    //
    //
    //  概要      : インストーラの役だけを行う例
    //              Installer1 に name と dir を渡し、Install と Commit を呼ぶ
    //
    //  引数      : args[0] name　args[1] dir (TWL Banner Viewer.exe のあるフォルダ)
    //
    //////////////////////////////////////////////////////////////////////////////
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            CustomAction.Installer1 installer = new CustomAction.Installer1();
            IDictionary state = new Hashtable();

            //Mono の InstallContext は引数を小文字にするため、パラメータを直接設定する
            installer.Context = new InstallContext();
            installer.Context.Parameters["name"] = args[0];
            installer.Context.Parameters["dir"] = args[1];
            installer.Install(state);
            installer.Commit(state);
        }
    }
}
