/*
 * xUnit tests call CommonData.Create on the shared fixture's form and check what an opened
 * recording yields: chunk lists, maps from video to the other streams, time bounds, play range and
 * mark points. When an open shows a modal dialog, Create is queued with BeginInvoke, which leaves
 * the test thread free to find the dialog, answer it and then collect the result with EndInvoke. A
 * failed or cancelled open must leave no file open.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DriveRecorderViewer.Forms;
using Xunit;

namespace DriveRecorderViewer.Tests
{
    /// <summary>
    /// The 'ui' collection makes these classes share one fixture and run one after another, which
    /// they need because they all drive the same form.
    /// </summary>
    [Collection("ui")]
    public class LoaderTests
    {
        private readonly UiFixture ui;

        public LoaderTests(UiFixture fixture)
        {
            ui = fixture;
        }

        [Fact]
        public void CreateOpensRecordingIntoListsMapsAndTimeBase()
        {
            CommonData com = ui.Form.comData;
            DialogResult result = ui.Ui(() => com.Create(ui.Recording));

            Assert.Equal(DialogResult.OK, result);
            // At five frames a second, every second gives five video and time chunks, six sound
            // chunks per frame, and ten GPS and ten acceleration chunks.
            int frames = UiFixture.Seconds * RecordingWriter.Fps;
            Assert.Equal(frames, com.mRiffChunkVideo.Count);
            Assert.Equal(frames, com.mRiffChunkUtc.Count);
            Assert.Equal(frames * RecordingWriter.SoundChunksPerFrame, com.mRiffChunkSound.Count);
            Assert.Equal(UiFixture.Seconds * 10, com.mRiffChunkGps.Count);
            Assert.Equal(UiFixture.Seconds * 10, com.mRiffChunkG.Count);
            // Frame 7 maps to sound chunk 7*6 = 42 and to GPS and acceleration chunk 14, because
            // the writer puts two of each before every frame's video.
            Assert.Equal(7 * RecordingWriter.SoundChunksPerFrame, Convert.ToInt32(com.mVidToSon[7]));
            Assert.Equal(14, Convert.ToInt32(com.mVidToGps[7]));
            Assert.Equal(14, Convert.ToInt32(com.mVidToKa[7]));
            Assert.Equal(RecordingWriter.UtcId, com.mUtcId);
            Assert.True(com.mRiffChunkVideo[0].FourCC.Equals((object)com.mRiffChunkVideo[1].FourCC));
            // The trigger range runs from the first second's counter to the last second's,
            // FirstCounter + Seconds - 1.
            Assert.Equal(RecordingWriter.FirstCounter, com.mTrigerS);
            Assert.Equal(RecordingWriter.FirstCounter + UiFixture.Seconds - 1, com.mTrigerE);

            DateTime first = new DateTime(), last = new DateTime();
            com.PlayMinPosTime(PlayTimeMin.FILE_TOP, ref first);
            com.PlayMaxPosTime(PlayTimeMax.FILE_LAST, ref last);
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // All five frames of a second share one time value, so the last time is Seconds - 1
            // seconds after the first.
            Assert.Equal(epoch.AddSeconds(RecordingWriter.FirstSeconds), first);
            Assert.Equal(epoch.AddSeconds(RecordingWriter.FirstSeconds + UiFixture.Seconds - 1), last);
            // The backward time search finds the run of the first second, which starts at chunk 0.
            Assert.Equal(0, com.PlayTimeFindIndex(first, TimeFindType.back));
            int min = -1, max = -1;
            com.GetPlayUserPos(ref min, ref max);
            Assert.Equal(0, min);
            Assert.Equal(frames - 1, max);
            Assert.Equal(0, com.PlayIndex);
        }

        [Fact]
        public void CreateAbortsOnFileThatIsNotRiffAndLeavesNothingOpen()
        {
            string path = Path.Combine(ui.Folder, "text.avi");
            File.WriteAllText(path, "this is not a recording");
            CommonData com = ui.Form.comData;

            // Create stops on a message box before it returns, so it is queued rather than
            // awaited, and the box is closed from here.
            IAsyncResult pending = ui.Form.BeginInvoke(new Func<DialogResult>(() => com.Create(path)));
            Form message = ui.WaitForm(UiFixture.IsMessageBox);
            ui.Ui(() => message.Close());
            DialogResult result = (DialogResult)ui.Form.EndInvoke(pending);

            Assert.Equal(DialogResult.Abort, result);
            Assert.Null(com.mRecordFile[0]);
            Assert.Null(com.mFileName);
            Assert.Empty(com.mRiffChunkVideo);
        }

        [Fact]
        public void PasswordFileOpensOnlyAfterRightPassword()
        {
            string path = Path.Combine(ui.Folder, "locked.avi");
            RecordingWriter.Write(path, 2, "abc12");
            CommonData com = ui.Form.comData;

            IAsyncResult pending = ui.Form.BeginInvoke(new Func<DialogResult>(() => com.Create(path)));
            Form ask = ui.WaitForm(f => f is FormPasswordComp);
            TextBoxBase box = ui.Find<TextBoxBase>(ask, "maskedTextBoxPassword");
            Button ok = ui.Find<Button>(ask, "buttonOk");

            // A wrong password brings a refusal box but leaves the password dialog, and so Create,
            // still pending.
            ui.Ui(() => { box.Text = "abc13"; });
            ui.Form.BeginInvoke(new Action(() => ok.PerformClick()));
            Form refused = ui.WaitForm(UiFixture.IsMessageBox);
            ui.Ui(() => refused.Close());
            Assert.False(pending.IsCompleted);

            ui.Ui(() => { box.Text = "abc12"; ok.PerformClick(); });
            DialogResult result = (DialogResult)ui.Form.EndInvoke(pending);
            Assert.Equal(DialogResult.OK, result);
            // Two seconds at five frames a second give ten video chunks.
            Assert.Equal(10, com.mRiffChunkVideo.Count);
        }

        [Fact]
        public void CancelledPasswordCancelsTheOpen()
        {
            string path = Path.Combine(ui.Folder, "locked2.avi");
            RecordingWriter.Write(path, 2, "secret");
            CommonData com = ui.Form.comData;

            IAsyncResult pending = ui.Form.BeginInvoke(new Func<DialogResult>(() => com.Create(path)));
            Form ask = ui.WaitForm(f => f is FormPasswordComp);
            // Cancelling the password dialog makes Create return Cancel with nothing left open.
            ui.Ui(() => ui.Find<Button>(ask, "buttonCancel").PerformClick());

            Assert.Equal(DialogResult.Cancel, (DialogResult)ui.Form.EndInvoke(pending));
            Assert.Null(com.mRecordFile[0]);
        }

        [Fact]
        public void MarkPointEnabledOnlyWhereItsSecondIsInTheFile()
        {
            ui.Open(ui.Recording);
            MarkData marks = ui.Form.comData.mMarkData;

            // Mark 0 falls within the recording's seconds and is enabled with a time string. Mark
            // 1, counter 5000, falls outside and is disabled. Unset manual marks stay 0 with no
            // string.
            Assert.Equal(UiFixture.MarkInside, marks.autoTick[0]);
            Assert.True(marks.autoTsEnable[0]);
            Assert.Equal("2023/11/14 22:13:32", marks.autoTimeStr[0]);
            Assert.Equal(5000u, marks.autoTick[1]);
            Assert.False(marks.autoTsEnable[1]);
            Assert.Equal(0u, marks.manuTick[0]);
            Assert.Null(marks.manuTimeStr[0]);
        }
    }
}
