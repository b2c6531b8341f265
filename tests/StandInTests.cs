/*
 * Two tests that share the "ui" collection's window. One opens the shared recording, shows frame
 * 20 with PlayOneShot and checks the screen colour at the video centre. The other checks that a
 * MultimediaTimer fires Elapsed repeatedly.
 */
using System;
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
            // The pixel check reads the screen itself, so owned windows are hidden and the main
            // form is brought forward to keep anything from covering the video area.
            ui.Ui(() => { foreach (Form owned in form.OwnedForms) owned.Hide(); form.Activate(); });
            Thread.Sleep(300);

            Assert.True(ui.Ui(() => form.playExec.PlayOneShot(20)));
            // A 320x240 frame is centred in the 640x480 area.
            ui.AssertFrameShown(20);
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
                // WaitUntil returns without failing on timeout. The assert below decides the
                // result.
                UiFixture.WaitUntil(() => ticks >= 3, 3000);
                timer.Stop();
            }
            Assert.True(ticks >= 3);
        }
    }
}
