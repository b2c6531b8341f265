/*
 * Starts the viewer: it refuses to run a second copy, picks a folder for a GpsMap.html work file,
 * deletes any leftover copy, runs the main FormMovie and deletes the file again once the form
 * closes. The temp folder is used unless its parent folder is named WINDOWS, in which case the
 * program's own folder is used.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using DriveRecorderViewer.Forms;
using DriveRecorderViewer.Properties;

namespace DriveRecorderViewer
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // 多重起動制限
            if ( Process.GetProcessesByName( Process.GetCurrentProcess().ProcessName ).Length > 1 )
            {
                MessageBox.Show( "多重起動はできません。", "エラー" );
                return;
            }

            String TmpFileName = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
            if ( Directory.Exists( Path.GetTempPath() ) )
            {
                TmpFileName = Path.GetTempPath();
                // The trailing separator is taken off, or GetParent returns the temp folder itself.
                DirectoryInfo parentInfo = Directory.GetParent( TmpFileName.TrimEnd( Path.DirectorySeparatorChar ) );
                string tmpString = "WINDOWS";
                // The comparison ignores case through ToUpper, so a temp folder directly under any
                // WINDOWS folder is passed over.
                if ( tmpString.CompareTo( parentInfo.Name.ToUpper() ) == 0 )
                {
                    TmpFileName = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
                }
            }
            if ( TmpFileName[TmpFileName.Length - 1] != '\\' )
            {
                TmpFileName += "\\";
            }
            TmpFileName += "GpsMap.html";

            try
            {
                FileInfo fInfo = new FileInfo( TmpFileName );
                // Read-only is cleared first because FileInfo.Delete fails on a read-only file;
                // any failure here is ignored and startup continues.
                if ( ( fInfo.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
                {
                    fInfo.Attributes = FileAttributes.Normal;
                }
                fInfo.Delete();
            }
            catch
            {

            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault( false );

            try
            {
                Shadow shadow = new Shadow();
                Application.Run( new FormMovie( shadow ) );

            }
            catch ( Exception )
            {
                Application.Exit();
            }
            // Runs after Application.Run returns, so the file is removed once the main form has
            // closed.
            try
            {
                FileInfo fInfo = new FileInfo( TmpFileName );
                if ( ( fInfo.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
                {
                    fInfo.Attributes = FileAttributes.Normal;
                }
                fInfo.Delete();
            }
            catch
            {

            }
        }
    }
}
