/*
 * Starts the Windows Forms message loop with visual styles on and GDI text rendering as the
 * default, running the banner viewer's main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace TWL_Banner_Viewer
{
    static class Program
    {
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : アプリケーションのエントリポイント
        //
        //////////////////////////////////////////////////////////////////////////////
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
