/*
 * Routes debug messages from forms to one shared logger that is created on first use.
 * ClassDebugLog passes its owner form's caption as the category. ClassDebugLogPrivate is a
 * double-checked-locking singleton, and building it prepares a log file named after the
 * executable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace DriveRecorderViewer
{
    public class ClassDebugLog
    {
        /// <summary>
        /// Form whose Text is sent as the category; stays null when the parameterless constructor
        /// is used.
        /// </summary>
        private Form ownerForm;

        public ClassDebugLog()
        {
        }

        public ClassDebugLog(Form form)
        {
            ownerForm = form;
        }

        public void WriteLine(String message) {
            // A logger made without a form writes the message without a category.
            if (ownerForm == null)
            {
                ClassDebugLogPrivate.Instance.WriteLine(message);
                return;
            }
            // The caption is read on every call, so a renamed window shows its new title in later
            // messages.
            ClassDebugLogPrivate.Instance.WriteLine(message, ownerForm.Text);
        }
    }

    internal sealed class ClassDebugLogPrivate
    {
        /// <summary>
        /// volatile together with the lock gives double-checked creation: the lock is taken only
        /// while no instance exists, and the second null test keeps two threads that both passed
        /// the first test from creating two instances.
        /// </summary>
        private static volatile ClassDebugLogPrivate instance;
        private static Object syncRoot = new Object();

        // Private constructor - can only be created from the singleton class.
        private ClassDebugLogPrivate()
        {
            // The name is the executable's file name with .log and no directory, so it resolves
            // against the current working directory; only if that file already exists is it
            // deleted and set as the Default trace listener's LogFileName.
            string appPath = Application.ExecutablePath;
            string filePath = Path.GetFileNameWithoutExtension(appPath);
            filePath += ".log";
            if (File.Exists(filePath)) {
                File.Delete(filePath);
                DefaultTraceListener dtl = ((DefaultTraceListener)Debug.Listeners["Default"]);
                dtl.LogFileName = filePath;
            }
        }

        public static ClassDebugLogPrivate Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new ClassDebugLogPrivate();
                        }
                    }
                }
                return instance;
            }
        }

        public void WriteLine(String message, String category)
        {
        }

        public void WriteLine(String message)
        {
        }
    }
}
