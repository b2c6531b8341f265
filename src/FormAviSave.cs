/*
 * Saves a range of the loaded recording as a new AVI file on a background worker, showing progress
 * and offering cancel. DoWork copies the first 0x140 bytes of the source as the header. MakeMovi
 * then appends the video and sound chunks and collects index entries in mIdxH. MakeHdrl patches
 * counts into the copied header, MakeIdx appends the idx1 list, and MakeRiff writes the RIFF size
 * last. This order is required: MakeHdrl needs the sound count MakeMovi sets, and MakeRiff needs
 * the finished length.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DriveRecorderViewer.Forms;

namespace DriveRecorderViewer
{
    public class FormAviSave : Form
    {
        public FormAviSave(CommonData com)
        {
            comData = com;
            InitializeComponent();
        }
        private IContainer components;
        private Button Cancel;
        private ProgressBar progressBar;
        private Label info;
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// Output path; an empty string makes Load close the dialog with Cancel before any work
        /// starts.
        /// </summary>
        public string msaveFilename;
        public bool mResult;
        public RiffFile[] mRecordFile;
        /// <summary>
        /// Inclusive range of frame indexes, used both into comData.mRiffChunkVideo and into
        /// comData.mVidToSon, that MakeMovi walks.
        /// </summary>
        public int startIndex;
        public int endIndex;
        /// <summary>
        /// Taken as set by the caller and written by MakeHdrl as both the total frame count and the
        /// video stream length.
        /// </summary>
        public int MaxCount;

        /// <summary>
        /// Fields of the main AVI header chunk in file order, each a little-endian 32-bit value.
        /// </summary>
        public struct MainAVIHeader
        {
            public uint dwMicroSecPerFrame;
            public uint dwMaxBytesPerSec;
            public uint dwPaddingGranularity;
            public uint dwFlags;
            public uint dwTotalFrames;
            public uint dwInitialFrames;
            public uint dwStreams;
            public uint dwSuggestedBufferSize;
            public uint dwWidth;
            public uint dwHeight;
        }
        public struct AVIStreamHeader
        {
            public FOURCC fccType;
            public FOURCC fccHandler;
            public uint dwFlags;
            public UInt16 wPriority;
            public UInt16 wLanguage;
            public uint dwInitialFrames;
            public uint dwScale;
            public uint dwRate;
            public uint dwStart;
            public uint dwLength;
            public uint dwSuggestedBufferSize;
            public uint dwQuality;
            public uint dwSampleSize;
            public System.Drawing.Rectangle rcFrame;
        }
        /// <summary>
        /// One idx1 entry: MakeMovi fills one per written chunk and MakeIdx writes them in order as
        /// 16 bytes each, the four ckid bytes then three 32-bit values.
        /// </summary>
        public struct MainIdxHeader
        {
            public byte[] ckid;		//	４バイトチャンクIDキャラクタコード	{'0','0','d','b'}
            public uint dwFlags;		//	処理フラグ
            public uint dwChunkOffset;	//	dwChunkOffset(ムービーフォルダ付きオフセット)
            public uint dwChunkLength;	//	dwChunkLength(データサイズ)

        }
        /// <summary>
        /// Bits for the main header's dwFlags; MakeHdrl writes HASINDEX together with
        /// WASCAPTUREFILE, 0x00010010.
        /// </summary>
        enum MainAVIHeaderFlags
        {
            AVIF_HASINDEX = 0x00000010,
            AVIF_MUSTUSEINDEX = 0x00000020,
            AVIF_ISINTERLEAVED = 0x00000100,
            AVIF_WASCAPTUREFILE = 0x00010000,
            AVIF_COPYRIGHTED = 0x00020000,
        }
        /// <summary>
        /// Cancel request set on the UI thread and polled once per frame in MakeMovi and once per
        /// entry in MakeIdx; a set flag also gets the output deleted.
        /// </summary>
        private bool mCancrl;

        private CommonData comData;
        private List<MainIdxHeader> mIdxH;
        /// <summary>
        /// Count of sound chunks actually written, reset at the start of MakeMovi and stored in the
        /// header by MakeHdrl; chunks that read empty are not counted.
        /// </summary>
        private int mSound_length;
        /// <summary>
        /// Fixed positions in the output: the hdrl LIST sits right after the 12-byte RIFF header,
        /// and the movi LIST starts at 0x140, which is also how many header bytes DoWork copies
        /// from the source.
        /// </summary>
        enum AVI_OFFSET
        {
            HDRL_OFFSET = 0x0c,
            MOVI_OFFSET = 0x140,
        }
        /// <summary>
        /// The RIFF size excludes the 'RIFF' tag and the size field itself, hence the file length
        /// minus 8: a 1,000,000-byte file gets 999,992. Runs last so that the length includes the
        /// idx1 list.
        /// </summary>
        private bool MakeRiff(BinaryWriter binWriter)
        {
            long movieLength;
            movieLength = binWriter.BaseStream.Seek(0, SeekOrigin.End);
            movieLength -= 8;
            binWriter.BaseStream.Position = 0;
            binWriter.Write(Convert.ToByte('R'));
            binWriter.Write(Convert.ToByte('I'));
            binWriter.Write(Convert.ToByte('F'));
            binWriter.Write(Convert.ToByte('F'));
            binWriter.Write((uint)movieLength);
            binWriter.Write(Convert.ToByte('A'));
            binWriter.Write(Convert.ToByte('V'));
            binWriter.Write(Convert.ToByte('I'));
            binWriter.Write(Convert.ToByte(' '));
            return true;
        }

        /// <summary>
        /// Patches the hdrl LIST copied from the source in place; it writes nothing at or past
        /// 0x140, so it can run after the chunks are appended.
        /// </summary>
        private bool MakeHdrl(BinaryWriter binWriter)
        {
            binWriter.BaseStream.Position = (long)AVI_OFFSET.HDRL_OFFSET;

            binWriter.Write(Convert.ToByte('L'));
            binWriter.Write(Convert.ToByte('I'));
            binWriter.Write(Convert.ToByte('S'));
            binWriter.Write(Convert.ToByte('T'));
            //+00--
            uint hd2;
            // The LIST starts at 0x0c and the movi LIST at 0x140, 0x134 bytes later; the size
            // excludes the 8 bytes of tag and size field, giving 0x12C.
            hd2 = 0x134;        // Write LIST to the end of List movi
            hd2 -= 8;
            binWriter.Write(hd2);
            //10--
            binWriter.BaseStream.Position = (long)(AVI_OFFSET.HDRL_OFFSET + 0x20);
            // 0x0c + 0x20 = 0x2c is dwFlags inside the main header; the next write at 0x30 is
            // dwTotalFrames.
            binWriter.Write((int)(MainAVIHeaderFlags.AVIF_HASINDEX | MainAVIHeaderFlags.AVIF_WASCAPTUREFILE));    //dwFlags
            binWriter.BaseStream.Position = (long)(AVI_OFFSET.HDRL_OFFSET + 0x24);
            binWriter.Write((UInt32)MaxCount);	// dwTotalFrames

            // ＰＣにあわせて調整
            binWriter.BaseStream.Position = (long)AVI_OFFSET.HDRL_OFFSET + 0x2c;
            binWriter.Write(2);                 // dwStreams

            // Stream header
            binWriter.BaseStream.Position = (long)(AVI_OFFSET.HDRL_OFFSET + 128);
            binWriter.Write((UInt32)MaxCount);	// dwLength
            // From here the positions are absolute file offsets, not relative to HDRL_OFFSET;
            // offset 268 receives the sound chunk count MakeMovi has just counted.
            binWriter.BaseStream.Position = 256;
            binWriter.Write((UInt32)1);
            binWriter.BaseStream.Position = 260;
            binWriter.Write((UInt32)0x3345);
            binWriter.BaseStream.Position = 268;
            binWriter.Write((UInt32)mSound_length);
            return true;
        }
        /// <summary>
        /// Writes the movi LIST from 0x140 on: for each frame a video chunk, then that frame's
        /// sound chunks, each also recorded in mIdxH. comData.mVidToSon gives each frame the index
        /// of its first sound chunk, so the difference to the next entry is its number of sound
        /// chunks. Returns false on cancel, leaving the LIST header unwritten. MemArea is one
        /// buffer reused for every chunk; because it is passed by ref, any buffer ReadInto assigns
        /// carries over.
        /// </summary>
        private bool MakeMovi(BinaryWriter binWriter, object sender, ref byte[] MemArea)
        {
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            int movipos;		// 書き出し済みサイズ
            int ff;
            int movilen;
            uint id = (uint)AVI_OFFSET.MOVI_OFFSET;
            // The 'movi' tag goes at 0x148, after the 8 bytes left for the LIST tag and size that
            // are filled in at the end.
            uint i_ptr = id + 0x08;
            long offSet = 0;
            binWriter.BaseStream.Position = i_ptr;

            binWriter.Write(Convert.ToByte('m'));
            binWriter.Write(Convert.ToByte('o'));
            binWriter.Write(Convert.ToByte('v'));
            binWriter.Write(Convert.ToByte('i'));
            mSound_length = 0;
            // header
            movipos = (int)AVI_OFFSET.MOVI_OFFSET;
            // Base for index offsets: the position just after 'movi', 0x14C.
            offSet = binWriter.BaseStream.Position;       //DATA
            uint chksz;
            // Video chunk
            ff = 0;
            ff = Convert.ToInt32(comData.mVidToSon[startIndex]);
            float pc = 10.0F;
            // Progress runs from 10 to 80 across the frames; with 140 frames each adds 0.5, and a
            // report is sent only when the whole-number part grows, so every second frame.
            float step = (70.0F / (endIndex - startIndex + 1.0F));
            int od_pc = (int)(pc);
            for (int index = startIndex; index <= endIndex; index++)
            {
                if (mCancrl == true) goto BREAK;
                // A frame with no next entry takes the last mVidToSon value as its end, which
                // gives zero sound chunks. Example: for mVidToSon = [0, 2, 5], frame 0 owns sound
                // chunks 0 and 1, frame 1 owns 2, 3 and 4, and frame 2 owns none.
                int vside = Convert.ToInt32(comData.mVidToSon[comData.mVidToSon.Count - 1]);
                if ((index + 1) < comData.mVidToSon.Count)
                    vside = Convert.ToInt32(comData.mVidToSon[index + 1]);
                movilen = vside - Convert.ToInt32(comData.mVidToSon[index]);
                // A video chunk is written only for frames before endIndex, and then only when the
                // frame has sound chunks or the recording has no sound chunks at all; the frame at
                // endIndex adds only its sound chunks.
                if (((comData.mRiffChunkSound.Count == 0) && (index < endIndex)) || ((movilen > 0) && (index < endIndex)))
                {
                    MainIdxHeader la = new MainIdxHeader();
                    RiffChunk videoC = comData.mRiffChunkVideo[index];
                    // Read before anything is written: a chunk that reads empty is left out, and
                    // the frame's sound chunks still follow.
                    chksz = videoC.ReadInto(ref MemArea);
                    if (chksz == 0) goto SOUND;
                    binWriter.Write(videoC.FourCC.ToByteArray());
                    // Taken after the FourCC is written, so this equals the chunk's distance from
                    // the 'movi' tag at 0x148: the first chunk gives 0x150 - 0x14C = 4.
                    la.dwChunkOffset = (uint)(binWriter.BaseStream.Position - offSet);
                    la.ckid = new byte[4];
                    la.ckid = videoC.FourCC.ToByteArray();
                    // 0x10 is the idx1 key-frame flag, so every video chunk is indexed as a key
                    // frame; sound entries get 0.
                    la.dwFlags = 0x00000010;//=0x0010 INDEX用に必要
                    // The size field holds the unpadded length, and the index records the same
                    // value.
                    binWriter.Write(chksz);
                    la.dwChunkLength = chksz;
                    binWriter.Write(MemArea, 0, (int)chksz);
                    // RIFF chunks start on even offsets, so an odd-sized chunk gets one zero pad
                    // byte that its size does not count.
                    if ((chksz & 1) == 1)
                    {
                        binWriter.Write((byte)0);
                    }
                    videoC.Free();
                    //idxに追記
                    mIdxH.Add(la);
                }
            SOUND:
                // Sound chunk
                for (int sIndex = ff; sIndex < ff + movilen; sIndex++)
                {
                    MainIdxHeader lu = new MainIdxHeader();
                    RiffChunk soundC = comData.mRiffChunkSound[sIndex];
                    // As for video: an empty chunk is left out whole.
                    chksz = soundC.ReadInto(ref MemArea);
                    if (chksz == 0) continue;
                    binWriter.Write(soundC.FourCC.ToByteArray());
                    lu.dwChunkOffset = (uint)(binWriter.BaseStream.Position - offSet);
                    lu.ckid = new byte[4];
                    lu.ckid = soundC.FourCC.ToByteArray();
                    lu.dwFlags = 0x00000000;
                    binWriter.Write(chksz);
                    lu.dwChunkLength = chksz;
                    binWriter.Write(MemArea, 0, (int)chksz);
                    if ((chksz & 1) == 1)
                    {
                        binWriter.Write((byte)0);
                    }
                    soundC.Free();
                    mIdxH.Add(lu);
                    mSound_length++;
                }
                // Since ff started at mVidToSon[startIndex] and adds each difference, it now
                // equals mVidToSon[index + 1], the next frame's first sound chunk.
                ff += movilen;
                // Update progress BAR
                pc += step;
                if (od_pc < (int)(pc))
                {
                    if (pc > 80) pc = 80;
                    bgWorker.ReportProgress(Convert.ToInt32(pc));
                    od_pc = (int)(pc);
                }
            }

            // MovieBox Length
            int movieBoxLength = (int)binWriter.BaseStream.Position - movipos - 8;
            // Fill MOVI.size
            binWriter.BaseStream.Position = i_ptr - 8;
            binWriter.Write(Convert.ToByte('L'));
            binWriter.Write(Convert.ToByte('I'));
            binWriter.Write(Convert.ToByte('S'));
            binWriter.Write(Convert.ToByte('T'));
            binWriter.Write((UInt32)movieBoxLength);
            bgWorker.ReportProgress(80);
            return true;
        BREAK:
            return false;
        }
        /// <summary>
        /// Appends the idx1 chunk at the current end of file. It skips 8 bytes, writes the entries,
        /// then goes back to write the tag and a size of 16 bytes per entry, e.g. 1600 for 100
        /// entries. Progress moves from 80 to 90, and the method returns false on cancel with the
        /// header left unwritten.
        /// </summary>
        private bool MakeIdx(BinaryWriter binWriter, object sender)
        {
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            long datasz = binWriter.BaseStream.Seek(0, SeekOrigin.End);
            int idxlen = 0;
            // Moving past the end leaves room for the 'idx1' tag and size; writing the first entry
            // extends the stream.
            binWriter.BaseStream.Position += 8;

            float pc = 80.0F;
            float step = (10.0F / mIdxH.Count);
            int od_pc = (int)(pc);

            foreach (MainIdxHeader lu in mIdxH)
            {
                if (mCancrl == true) goto BREAK;
                binWriter.Write(lu.ckid);
                binWriter.Write(lu.dwFlags);
                binWriter.Write(lu.dwChunkOffset);
                binWriter.Write(lu.dwChunkLength);
                // Update progress BAR
                pc += step;
                if (od_pc < (int)(pc))
                {
                    if (pc > 90) pc = 90;
                    bgWorker.ReportProgress(Convert.ToInt32(pc));
                    od_pc = (int)(pc);
                }
            }

            idxlen = (int)binWriter.BaseStream.Position - (int)datasz - 8;

            binWriter.BaseStream.Position = datasz;
            binWriter.Write(Convert.ToByte('i'));
            binWriter.Write(Convert.ToByte('d'));
            binWriter.Write(Convert.ToByte('x'));
            binWriter.Write(Convert.ToByte('1'));
            binWriter.Write((UInt32)idxlen);
            bgWorker.ReportProgress(90);
            return true;
        BREAK:
            return false;
        }
        /// <summary>
        /// Runs on the worker thread. FileMode.Create replaces any existing file. If either stream
        /// cannot be opened, the error is shown and the method returns without raising, so
        /// RunWorkerCompleted sees no error.
        /// </summary>
        private void backgroundWorker_DoWork(
            object sender, DoWorkEventArgs e)
        {
            // Starting size of the chunk buffer, 300 KiB, passed to MakeMovi and shared by all
            // chunks.
            const int bufs = 307200;
            byte[] MemArea = new byte[bufs];
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            BinaryWriter binWriter = null;
            BinaryReader binReader = null;
            bool ret = true;
            bgWorker.ReportProgress(0);
            string save = msaveFilename;
            try
            {
                binWriter = new BinaryWriter(File.Open(save, FileMode.Create));
                binReader = new BinaryReader(comData.mRecordFile[0].RiffStream);
                binReader.BaseStream.Position = 0;
            }
            catch (Exception xx)
            {
                if (binWriter != null) binWriter.Close();
                MessageBox.Show(xx.Message);
                goto ErrFin;
            }
            if (binWriter == null) goto ErrFin;
            if (binReader == null) goto ErrFin;
            bgWorker.ReportProgress(10);
            // The writer is closed also when writing throws; RunWorkerCompleted reports the error.
            try
            {
                // Copies the first 0x140 bytes of the source recording as the header that MakeHdrl
                // later patches; the chunks are appended straight after.
                byte[] h1 = binReader.ReadBytes((int)AVI_OFFSET.MOVI_OFFSET);
                binWriter.Write(h1);
                // A new list for each run; MakeMovi fills it and MakeIdx writes it out.
                mIdxH = new List<MainIdxHeader>();
                Application.DoEvents();
                // Each step runs only if the previous one returned true, so a cancel anywhere
                // stops the chain with ret false.
                if ((ret = MakeMovi(binWriter, sender, ref MemArea)) == true)
                {
                    Application.DoEvents();
                    if ((ret = MakeHdrl(binWriter)) == true)
                    {
                        Application.DoEvents();
                        if ((ret = MakeIdx(binWriter, sender)) == true)
                        {
                            Application.DoEvents();
                            ret = MakeRiff(binWriter);
                        }
                    }
                }
            }
            finally
            {
                binWriter.Close();
            }
            mIdxH.Clear();
            e.Cancel = false;
            // A cancelled save leaves a file without its sizes filled in, so it is removed.
            if (ret == false)
                File.Delete(save);
            bgWorker.ReportProgress(100);
            System.Threading.Thread.Sleep(500);
            return;
        ErrFin:
            return;
        }

        /// <summary>
        /// An empty path closes the dialog at once with Cancel; otherwise the save starts as soon
        /// as the form loads.
        /// </summary>
        private void FormAviSave_Load(object sender, EventArgs e)
        {
            if (msaveFilename.Length == 0)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Only raises the flag; the worker stops at its next check.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            mCancrl = true;
        }

        /// <summary>
        /// Runs on the UI thread once DoWork ends. File.Delete does not throw for a missing file,
        /// so deleting a cancelled file that DoWork already removed raises nothing.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(
            object sender, RunWorkerCompletedEventArgs e)
        {
            // Delete the partial file when the user cancelled or the save failed.
            if (mCancrl == true || e.Error != null)
            {
                File.Delete(msaveFilename);
            }
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
            }
            // Wait 500 milliseconds.
            System.Threading.Thread.Sleep(500);
            Close();
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Shows the percentage right-aligned to four characters in the title, followed by the
            // Japanese for 'complete'.
            this.Text = string.Format("{0,4}", e.ProgressPercentage) + "%完了";
            progressBar.Value = e.ProgressPercentage;
        }
        /// <summary>
        /// Stores num little-endian into four bytes from index: 0x12345678 becomes 78 56 34 12.
        /// </summary>
        private void DwordToByte(byte[] Tobyte, uint num, int index)
        {
            uint tmp = num;
            Tobyte[index] = Convert.ToByte(tmp & 0xff);
            tmp >>= 8;
            Tobyte[index + 1] = Convert.ToByte(tmp & 0xff);
            tmp >>= 8;
            Tobyte[index + 2] = Convert.ToByte(tmp & 0xff);
            tmp >>= 8;
            Tobyte[index + 3] = Convert.ToByte(tmp & 0xff);
        }
        /// <summary>
        /// Stores the low 16 bits of num little-endian at index and index + 1; higher bits are
        /// dropped.
        /// </summary>
        private void WordToByte(byte[] Tobyte, uint num, int index)
        {
            uint tmp = num;
            Tobyte[index] = Convert.ToByte(tmp & 0xff);
            tmp >>= 8;
            Tobyte[index + 1] = Convert.ToByte(tmp & 0xff);
        }

        /// <summary>
        /// Closing the window by any route also sets the cancel flag, so a running save stops and
        /// its file is deleted.
        /// </summary>
        private void FormAviSave_FormClosed(object sender, FormClosedEventArgs e)
        {
            mCancrl = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Cancel = new Button();
            this.progressBar = new ProgressBar();
            this.info = new Label();
            this.backgroundWorker = new BackgroundWorker();
            this.SuspendLayout();
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = DialogResult.Cancel;
            this.Cancel.Location = new Point(297, 43);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new Size(81, 23);
            this.Cancel.TabIndex = 0;
            this.Cancel.Text = "キャンセル";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new EventHandler(this.Cancel_Click);
            // 
            // progressBar
            // 
            this.progressBar.ForeColor = Color.MediumSlateBlue;
            this.progressBar.Location = new Point(12, 12);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(366, 23);
            this.progressBar.Style = ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 2;
            // 
            // info
            // 
            this.info.AutoSize = true;
            this.info.Location = new Point(12, 48);
            this.info.Name = "info";
            this.info.Size = new Size(53, 12);
            this.info.TabIndex = 4;
            this.info.Text = "詳細表示";
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.DoWork += new DoWorkEventHandler(this.backgroundWorker_DoWork);
            this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            // 
            // FormAviSave
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new Size(390, 95);
            this.Controls.Add(this.info);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.Cancel);
            this.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAviSave";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "FormAviSave";
            this.Load += new EventHandler(this.FormAviSave_Load);
            this.FormClosed += new FormClosedEventHandler(this.FormAviSave_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
