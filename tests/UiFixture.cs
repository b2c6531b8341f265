/*
 * Creates a temp folder holding a generated recording with marks, starts FormMovie with its
 * message loop on a dedicated STA thread, and blocks until the window is shown. Tests marshal
 * every touch of the window through Ui, which calls Form.Invoke. Dispose closes the form, joins
 * the thread and deletes the folder. The assembly attribute stops tests from running in parallel,
 * and the "ui" collection shares one fixture across its test classes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DriveRecorderViewer.Tests
{
    /// <summary>
    /// Runs the main window on a UI thread of its own, as Program.Main does, and lets a test act
    /// on it. A generated 25 second recording with one mark in it and one outside is shared.
    /// </summary>
    public class UiFixture : IDisposable
    {
        public const int Seconds = 25;
        public const uint MarkInside = RecordingWriter.FirstCounter + 12;
        public readonly string Folder;
        public readonly string Recording;
        /// <summary>
        /// Assigned on the UI thread. The constructor's wait on shown ensures it is set before any
        /// test reads it.
        /// </summary>
        internal FormMovie Form;
        private readonly Thread thread;

        public UiFixture()
        {
            // A new GUID per fixture keeps separate runs from sharing or deleting each other's
            // files.
            Folder = Path.Combine(Path.GetTempPath(), "drv-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Recording = Path.Combine(Folder, "sample.avi");
            RecordingWriter.Write(Recording, Seconds, null);
            RecordingWriter.WriteMarks(Recording, new uint[] { MarkInside, 5000 }, new uint[0]);

            // Signalled from the Shown event. Without it, tests could call Invoke before the
            // handle exists.
            ManualResetEvent shown = new ManualResetEvent(false);
            thread = new Thread(() =>
            {
                Form = new FormMovie(new Shadow());
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            });
            // Must be set before Start, and Windows Forms needs an STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(shown.WaitOne(30000), "main window did not show");
        }

        public T Ui<T>(Func<T> func)
        {
            // Invoke blocks until the delegate has run on the UI thread, then boxes the result as
            // object, which is cast back to T.
            return (T)Form.Invoke(func);
        }

        public void Ui(Action action)
        {
            Form.Invoke(action);
        }

        /// <summary>Opens a recording through the main window and waits until it is open.</summary>
        public void Open(string path)
        {
            Ui(() => Form.FileOpen(path));
        }

        public T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants. If no control has the name, indexing [0] throws.
            return Ui(() => (T)parent.Controls.Find(name, true)[0]);
        }

        /// <summary>Waits for a visible window the predicate picks, and returns it.</summary>
        public Form WaitForm(Func<Form, bool> pick)
        {
            // Polls up to 400 times at 50 ms, about 20 seconds in total. The scan runs on the UI
            // thread, and the sleep stays outside it so that thread keeps pumping messages.
            for (int i = 0; i < 400; i++)
            {
                Form found = Ui(() =>
                {
                    foreach (Form f in Application.OpenForms)
                    {
                        if (f.Visible && pick(f)) return f;
                    }
                    return null;
                });
                if (found != null) return found;
                Thread.Sleep(50);
            }
            throw new TimeoutException("window did not appear");
        }

        /// <summary>Checks the colour at the centre of the 640x480 video area at (4,17) on screen.</summary>
        public void AssertFrameShown(int frame)
        {
            Color shown = Ui(() =>
            {
                // Client point (324, 257) is converted to screen coordinates, since CopyFromScreen
                // works in screen space.
                Point centre = Form.PointToScreen(new Point(4 + 320, 17 + 240));
                using (Bitmap pixel = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(pixel))
                {
                    g.CopyFromScreen(centre, Point.Empty, new Size(1, 1));
                    return pixel.GetPixel(0, 0);
                }
            });
            Color expected = RecordingWriter.FrameColor(frame);
            // Each channel may differ by 12. For example, an expected R of 100 accepts 88 to 112.
            Assert.InRange(shown.R, expected.R - 12, expected.R + 12);
            Assert.InRange(shown.G, expected.G - 12, expected.G + 12);
            Assert.InRange(shown.B, expected.B - 12, expected.B + 12);
        }

        public static bool IsMessageBox(Form f)
        {
            // Matches on the runtime type name string only.
            return f.GetType().Name == "MessageBoxForm";
        }

        public static void WaitUntil(Func<bool> condition, int milliseconds)
        {
            // Counts only sleep time in 20 ms steps. A 3000 limit allows at most 150 sleeps, so
            // real elapsed time can run longer.
            for (int waited = 0; !condition() && waited < milliseconds; waited += 20)
            {
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            // Closing the main form ends Application.Run, which lets the thread finish. The join
            // waits up to 10 seconds before the folder is removed.
            Ui(() => Form.Close());
            thread.Join(10000);
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Ties the "ui" name to one UiFixture instance, created once for all classes in the collection
    /// and disposed after them.
    /// </summary>
    [CollectionDefinition("ui")]
    public class UiCollection : ICollectionFixture<UiFixture>
    {
    }
}
