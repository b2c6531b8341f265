using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DriveRecorderViewer.Tests
{
    [Collection("ui")]
    public class StandInTests
    {
        private readonly UiFixture ui;

        public StandInTests(UiFixture fixture)
        {
            ui = fixture;
        }

        [Fact]
        public void FrameShownByPlayOneShotAppearsOnTheForm()
        {
            FormMovie form = ui.Form;
            ui.Open(ui.Recording);
            ui.Ui(() => { foreach (Form owned in form.OwnedForms) owned.Hide(); form.Activate(); });
            Thread.Sleep(300);

            Assert.True(ui.Ui(() => form.playExec.PlayOneShot(20)));
            // A 320x240 frame is centred in the 640x480 area at (4,17).
            Color shown = ui.Ui(() =>
            {
                Point centre = form.PointToScreen(new Point(4 + 320, 17 + 240));
                using (Bitmap pixel = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(pixel))
                {
                    g.CopyFromScreen(centre, Point.Empty, new Size(1, 1));
                    return pixel.GetPixel(0, 0);
                }
            });
            Color expected = RecordingWriter.FrameColor(20);
            Assert.InRange(shown.R, expected.R - 12, expected.R + 12);
            Assert.InRange(shown.G, expected.G - 12, expected.G + 12);
            Assert.InRange(shown.B, expected.B - 12, expected.B + 12);
        }

        [Fact]
        public void MultimediaTimerRaisesElapsed()
        {
            int ticks = 0;
            using (MultimediaTimer timer = new MultimediaTimer())
            {
                timer.Interval = 20;
                timer.Elapsed += (s, e) => Interlocked.Increment(ref ticks);
                timer.Start();
                UiFixture.WaitUntil(() => ticks >= 3, 3000);
                timer.Stop();
            }
            Assert.True(ticks >= 3);
        }
    }
}
