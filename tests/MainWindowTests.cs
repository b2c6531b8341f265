/*
 * xUnit tests of the player window, where the constructor reopens the fixture's recording before
 * every test. They click buttons and menu items on the UI thread, then check the play index, track
 * bar, time labels, graph search, map page and mark point range. They also parse the AVI and named
 * saves byte by byte at fixed RIFF offsets. Windows opened from the menu are hidden in finally
 * blocks so that later tests start with them closed.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DriveRecorderViewer.Tests
{
    [Collection("ui")]
    public class MainWindowTests
    {
        private readonly UiFixture ui;
        private readonly FormMovie form;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a freshly opened
        /// recording.
        /// </summary>
        public MainWindowTests(UiFixture fixture)
        {
            ui = fixture;
            form = fixture.Form;
            ui.Open(ui.Recording);
        }

        private void Click(string button)
        {
            ui.Ui(() => ui.Find<Button>(form, button).PerformClick());
        }

        /// <summary>
        /// The indexes are positions in the main menu and its submenu; as used below, menu 1 items
        /// 0, 1 and 2 open the graph, map and mark point windows.
        /// </summary>
        private void Menu(int menu, int item)
        {
            ui.Ui(() => form.Menu.MenuItems[menu].MenuItems[item].PerformClick());
        }

        [Fact]
        public void OpenEnablesControlsAndSetsBarMaximum()
        {
            Assert.True(ui.Ui(() => ui.Find<Button>(form, "buttonPlay").Enabled));
            Assert.True(ui.Ui(() => form.Menu.MenuItems[0].MenuItems[1].Enabled));
            // The maximum is the last frame index, Seconds * 5 - 1.
            Assert.Equal(UiFixture.Seconds * RecordingWriter.Fps - 1, ui.Ui(() => ui.Find<TrackBar>(form, "trackBarPlay").Maximum));
            Assert.Equal("2023/11/14 22:13:20", ui.Ui(() => ui.Find<Label>(form, "labelStartTime").Text));
            Assert.Equal("2023/11/14 22:13:44", ui.Ui(() => ui.Find<Label>(form, "labelEndTime").Text));
        }

        [Fact]
        public void PlayAdvancesAndStopHolds()
        {
            Click("buttonPlay");
            // Playback advances on its own, so the test waits up to three seconds for frame 3, and
            // the range 3 to 20 allows for frames played before Stop takes effect.
            UiFixture.WaitUntil(() => form.comData.PlayIndex >= 3, 3000);
            Click("buttonStop");
            int stopped = form.comData.PlayIndex;
            // Any advance after Stop would show up during this pause.
            Thread.Sleep(400);

            Assert.InRange(stopped, 3, 20);
            Assert.Equal(stopped, form.comData.PlayIndex);
            Assert.Equal(stopped, ui.Ui(() => ui.Find<TrackBar>(form, "trackBarPlay").Value));
        }

        [Fact]
        public void StepAndSecondButtonsMoveToExpectedFrame()
        {
            // Starting from frame 1, next second lands on 5, not 6, so second steps snap to whole
            // seconds. Then it moves to 10, back to 5, and one frame back to 4.
            Click("buttonNextFrame");
            Assert.Equal(1, form.comData.PlayIndex);
            Click("buttonNextSecond");
            Assert.Equal(RecordingWriter.Fps, form.comData.PlayIndex);
            Click("buttonNextSecond");
            Assert.Equal(2 * RecordingWriter.Fps, form.comData.PlayIndex);
            Click("buttonPrevSecond");
            Assert.Equal(RecordingWriter.Fps, form.comData.PlayIndex);
            Click("buttonPrevFrame");
            Assert.Equal(RecordingWriter.Fps - 1, form.comData.PlayIndex);
            Assert.Equal(RecordingWriter.Fps - 1, ui.Ui(() => ui.Find<TrackBar>(form, "trackBarPlay").Value));
        }

        [Fact]
        public void GraphHoldsOnePointPerAccelerationChunkAndSearchFindsSpeed()
        {
            ui.Ui(() => { foreach (Form owned in form.OwnedForms) owned.Hide(); form.Activate(); });
            Menu(1, 0);
            try
            {
                // Off the video area, so no repaint draws the frame in place of the search.
                ui.Ui(() => form.formGCiew.Location = new Point(form.Right, form.Top));
                Thread.Sleep(300);
                Assert.True(form.comData.ReadSettingGraphComp);
                Assert.True(ClassGraphDataList.Instance.ClassGraphDataGEnable());
                // The graph holds one point per acceleration chunk.
                Assert.Equal(form.comData.mRiffChunkG.Count, ClassGraphDataList.Instance.ListGraphData.Count);

                ui.Ui(() => { ui.Find<TextBox>(form.formGCiew, "textBox4").Text = "30"; });
                ui.Ui(() => ui.Find<Button>(form.formGCiew, "buttonSearchForword").PerformClick());
                // Speed reaches 30 km/h at GPS sample 15, the 8th frame at 5 fps.
                Assert.Equal(15 / (10 / RecordingWriter.Fps), form.comData.PlayIndex);
                ui.AssertFrameShown(15 / (10 / RecordingWriter.Fps));
            }
            finally
            {
                ui.Ui(() => form.formGCiew.Hide());
            }
        }

        [Fact]
        public void MapPageHoldsTheRouteOfThePlayRange()
        {
            // A locale whose decimal mark is a comma must not change the page's numbers.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                Menu(1, 1);
            }
            finally
            {
                // Null restores the default culture for threads created by later tests.
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
            ui.Ui(() => form.formGoogleMap.Hide());
            string page = File.ReadAllText(FormGoogleMapView.filePath);

            // The coordinates appear with a dot decimal mark and six places even under a
            // comma-decimal culture.
            Assert.Contains("[35.685390,139.758333]", page);
            Assert.Contains("new google.maps.Polyline", page);
        }

        [Fact]
        public void MarkPointOkSetsPlayRangeAroundIt()
        {
            Menu(1, 2);
            try
            {
                ui.Ui(() => ui.Find<Button>(form.formMarker, "AutoNo2").PerformClick());
                // An edit that is taken back with Undo does not reach the range.
                ui.Ui(() => { ui.Find<TextBox>(form.formMarker, "textBoxTa").Text = "5"; form.formMarker.ValidateChildren(); });
                ui.Ui(() => ui.Find<Button>(form.formMarker, "buttonUndo").PerformClick());
                ui.Ui(() => ui.Find<Button>(form.formMarker, "buttonOk").PerformClick());
                int min = 0, max = 0;
                form.comData.GetPlayUserPos(ref min, ref max);

                // Mark at second 12: ten seconds before it up to ten seconds after it.
                Assert.Equal(2 * RecordingWriter.Fps, min);
                // The mark lies at second 12, so min is second 2's first frame, 2*5 = 10, and max
                // is second 22's last frame, 23*5 - 1 = 114.
                Assert.Equal(23 * RecordingWriter.Fps - 1, max);
                Assert.Equal("2023/11/14 22:13:22", ui.Ui(() => ui.Find<Label>(form, "labelStartTime").Text));
            }
            finally
            {
                ui.Ui(() => form.formMarker.Hide());
            }
        }

        [Fact]
        public void AviSaveWritesRiffAviWithIndexOverThePlayRange()
        {
            string path = Path.Combine(ui.Folder, "range.avi");
            // This selects frames 10 to 20 as the play range.
            ui.Ui(() => form.comData.SetPlayUserPos(10, 20));
            ui.Ui(() => form.AviSave(path));

            byte[] file = File.ReadAllBytes(path);
            Assert.Equal("RIFF", Encoding.ASCII.GetString(file, 0, 4));
            Assert.Equal("AVI ", Encoding.ASCII.GetString(file, 8, 4));
            // The RIFF size field counts every byte after its own 8-byte header.
            Assert.Equal((uint)file.Length - 8, BitConverter.ToUInt32(file, 4));
            Assert.Equal("movi", Encoding.ASCII.GetString(file, 328, 4));
            // The movi list's size sits at 324 and its 'movi' tag at 328, so idx1 begins at 332 +
            // size - 4.
            int idx1 = 332 + (int)BitConverter.ToUInt32(file, 324) - 4;
            Assert.Equal("idx1", Encoding.ASCII.GetString(file, idx1, 4));
            int video = 0, sound = 0;
            // The idx1 entries are 16 bytes each after the 8-byte idx1 header, and only each
            // entry's id is read.
            for (int entry = idx1 + 8; entry < file.Length; entry += 16)
            {
                string id = Encoding.ASCII.GetString(file, entry, 4);
                if (id == "00dc") video++;
                if (id == "01wb") sound++;
            }
            // Every frame from the start of the range up to its end frame, with all their sound,
            // and the header declares the frames written.
            Assert.Equal(10, video);
            // Offset 48 is the total frame count in avih and offset 140 the video stream header's
            // length, matching the writer's layout.
            Assert.Equal((uint)video, BitConverter.ToUInt32(file, 48));
            Assert.Equal((uint)video, BitConverter.ToUInt32(file, 140));
            // The sound comes from eleven frames: 11 * 6 = 66 chunks.
            Assert.Equal(11 * RecordingWriter.SoundChunksPerFrame, sound);
        }

        [Fact]
        public void AviSaveLeavesOutChunksThatReadEmptyAndKeepsTheFramesSound()
        {
            string source = Path.Combine(ui.Folder, "empty-chunks.avi");
            // Frame 14 gets an empty video chunk and frame 15 an empty first sound chunk, both
            // within the range 10 to 20.
            RecordingWriter.Write(source, 5, null, 14);
            ui.Open(source);
            string path = Path.Combine(ui.Folder, "empty-chunks-range.avi");
            ui.Ui(() => form.comData.SetPlayUserPos(10, 20));
            ui.Ui(() => form.AviSave(path));

            // Walked chunk by chunk, the movi list holds only whole chunks and ends at idx1.
            byte[] file = File.ReadAllBytes(path);
            // end is the first byte after the movi list: 328 plus its size.
            int end = 328 + (int)BitConverter.ToUInt32(file, 324);
            int video = 0, sound = 0, position = 332;
            while (position < end)
            {
                string id = Encoding.ASCII.GetString(file, position, 4);
                Assert.True(id == "00dc" || id == "01wb", id + " at " + position);
                if (id == "00dc") video++; else sound++;
                uint size = BitConverter.ToUInt32(file, position + 4);
                // RIFF chunks are padded to even length, so an odd size adds one byte.
                position += 8 + (int)size + (int)(size & 1);
            }
            Assert.Equal(end, position);
            // The save has one video and one sound chunk fewer than the same range of the full
            // recording.
            Assert.Equal(9, video);
            Assert.Equal(11 * RecordingWriter.SoundChunksPerFrame - 1, sound);
        }

        [Fact]
        public void NameSaveWritesRecordingThatOpensWithTheRange()
        {
            string path = Path.Combine(ui.Folder, "range-copy.avi");
            ui.Ui(() => form.comData.SetPlayUserPos(10, 20));
            ui.Ui(() => form.NameSave(path));
            ui.Open(path);

            // The range 10 to 20 is eleven frames, and the copy's times run from second 2 to
            // second 4 of the source.
            Assert.Equal(11, form.comData.mRiffChunkVideo.Count);
            Assert.True(File.Exists(Path.ChangeExtension(path, ".smk")));
            Assert.Equal("2023/11/14 22:13:22", ui.Ui(() => ui.Find<Label>(form, "labelStartTime").Text));
            Assert.Equal("2023/11/14 22:13:24", ui.Ui(() => ui.Find<Label>(form, "labelEndTime").Text));
        }
    }
}
