/*
 * Writes a clip of the loaded recording to a new AVI file while a small dialog shows progress. The
 * caller sets msaveFilename, startIndex and endIndex (an inclusive frame range) before the form
 * loads. Load starts a BackgroundWorker whose DoWork copies the header of comData's first record
 * file, calls MakeMovi to stream the selected UTC, GPS, mRiffChunkG, video and sound chunks, and
 * then MakeRiff to patch the outer size. A .smk file beside the source has its first 512 bytes
 * copied under the output's base name. The mCancrl flag, set by Cancel or by closing the form, is
 * polled once per frame, and on cancel the partial file is deleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace DriveRecorderViewer
{
    public class FormNameSave : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label info;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button Cancel;
        private System.ComponentModel.BackgroundWorker backgroundWorker;

        /// <summary>
        /// Output path; an empty string makes Load close the dialog with Cancel without writing
        /// anything.
        /// </summary>
        public string msaveFilename;
        public bool mResult;
        public RiffFile[] mRecordFile;
        /// <summary>
        /// startIndex and endIndex are inclusive indexes into comData's per-frame lists such as
        /// mRiffChunkVideo, mRiffChunkUtc and the mVidTo* tables.
        /// </summary>
        public int startIndex;
        public int endIndex;
        public int MaxIndex;
        CommonData comData;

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
            this.info = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.Cancel = new System.Windows.Forms.Button();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // info
            // 
            this.info.AutoSize = true;
            this.info.Location = new System.Drawing.Point(12, 48);
            this.info.Name = "info";
            this.info.Size = new System.Drawing.Size(53, 12);
            this.info.TabIndex = 7;
            this.info.Text = "詳細表示";
            // 
            // progressBar
            // 
            this.progressBar.ForeColor = System.Drawing.Color.MediumSlateBlue;
            this.progressBar.Location = new System.Drawing.Point(12, 12);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(366, 23);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 6;
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(297, 43);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(81, 23);
            this.Cancel.TabIndex = 5;
            this.Cancel.Text = "キャンセル";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            this.backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            // 
            // FormNameSave
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(390, 95);
            this.Controls.Add(this.info);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.Cancel);
            this.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormNameSave";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FormNameSave";
            this.Load += new System.EventHandler(this.FormNameSave_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormNameSave_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public FormNameSave(CommonData com)
        {
            comData = com;
            StartPosition = FormStartPosition.CenterParent;
            InitializeComponent();
        }

        /// <summary>
        /// Set by the Cancel button and by FormClosed; read by MakeMovi before each frame and by
        /// RunWorkerCompleted to decide whether to delete the output.
        /// </summary>
        bool mCancrl;
        /// <summary>
        /// Only raises the flag; the worker stops at its next frame. Because the button's
        /// DialogResult is Cancel, a modally shown form is also closed by the click.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            mCancrl = true;
        }
        // RIF書き出し
        private bool MakeRiff(BinaryWriter binWriter)
        {
            // Back-patches the first 12 bytes with 'RIFF', the file length minus the 8 bytes of
            // that tag and size field, and the form type 'AVI '. It must run after all chunks are
            // written, since the length is taken from the stream end; e.g. a 1,000,000-byte file
            // gets size 999,992.
            long pos;
            pos = binWriter.BaseStream.Seek(0, SeekOrigin.End);
            pos -= 8;
            binWriter.BaseStream.Position = 0;
            // RIFF
            binWriter.Write(Convert.ToByte('R'));
            binWriter.Write(Convert.ToByte('I'));
            binWriter.Write(Convert.ToByte('F'));
            binWriter.Write(Convert.ToByte('F'));
            binWriter.Write((UInt32)pos);
            binWriter.Write(Convert.ToByte('A'));
            binWriter.Write(Convert.ToByte('V'));
            binWriter.Write(Convert.ToByte('I'));
            binWriter.Write(Convert.ToByte(' '));
            return true;
        }
        /// <summary>
        /// Writes the movi list at offset. It leaves 8 bytes for the LIST header, writes 'movi' and
        /// appends the chunks of frames startIndex..endIndex, then goes back to fill in 'LIST' and
        /// its size. Returns false as soon as mCancrl is seen, leaving that header unfilled;
        /// MemArea is the shared read buffer.
        /// </summary>
        bool MakeMovi(BinaryWriter binWriter, object sender, long _offset, ref byte[] MemArea)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            UInt32 target = 0;

            long offset = _offset;
            long saveSeek = offset + 8;
            UInt32 size;
            // Number of entries written for a frame that has none of its own: 10 divided by the
            // frame rate with integer division, at least 1; a rate of 30 gives 1, a rate of 5
            // gives 2.
            UInt32 UtcSkip = (10u / comData.mFrameRate)==0?1:10u / comData.mFrameRate;
            // Skips the 8-byte LIST header, filled in after the loop.
            binWriter.BaseStream.Position = saveSeek;
            // movi
            binWriter.Write(Convert.ToByte('m'));
            binWriter.Write(Convert.ToByte('o'));
            binWriter.Write(Convert.ToByte('v'));
            binWriter.Write(Convert.ToByte('i'));
            int sonOfs = 0;
            // The mVidTo* lists hold, for each video frame, the index of its first sound, GPS or
            // mRiffChunkG chunk; these offsets then advance by each frame's count as the loop goes
            // on.
            sonOfs = Convert.ToInt32(comData.mVidToSon[startIndex]);
            int gpsOfs = 0;
            gpsOfs = Convert.ToInt32(comData.mVidToGps[startIndex]);
            int kaOfs = 0;
            kaOfs = Convert.ToInt32(comData.mVidToKa[startIndex]);

            // Progress runs from 10 up to at most 90 in steps of 80 divided by the frame count;
            // e.g. 160 frames add 0.5 each, so a report goes out every second frame.
            float startProg = 10;
            int GPercent = endIndex - startIndex + 1;
            float offGpc = 80 / (float)GPercent;
            int progressValueOld = (int)startProg;
            for (int vVideo = startIndex; vVideo <= endIndex; vVideo++)
            {
                if (mCancrl == true)
                {
                    return false;
                }
                long size512;
                // Rounds the position up to a 512-byte boundary, e.g. 1000 becomes 1024; the
                // skipped bytes are not written explicitly.
                size512 = (binWriter.BaseStream.Position + 511) & ~511L;
                binWriter.BaseStream.Position = size512;

                // Each frame begins with an '05fp' chunk of size 4 holding zero.
                binWriter.Write(Convert.ToByte('0'));
                binWriter.Write(Convert.ToByte('5'));
                binWriter.Write(Convert.ToByte('f'));
                binWriter.Write(Convert.ToByte('p'));
                binWriter.Write((UInt32)(4));
                binWriter.Write((UInt32)0);
                RiffChunk riffChunkUtc = comData.mRiffChunkUtc[vVideo];
                binWriter.Write(riffChunkUtc.FourCC.ToByteArray());
                // ReadInto fills the shared buffer and returns the byte count; a size of 0 skips
                // the rest of the frame, including its GPS, mRiffChunkG, video and sound chunks.
                size = riffChunkUtc.ReadInto(ref MemArea);
                if (size != 0)
                {
                    // Bytes 8 to 11 of each copied UTC chunk are replaced with comData.mUtcId.
                    byte[] mSensorTime = BitConverter.GetBytes(comData.mUtcId);
                    Array.Copy(mSensorTime, 0, MemArea, 8, 4);
                    // For the last frame, bytes 0 to 3 get a recomputed time. UtcBaseCount turns
                    // the counter at offset 4 of the chunk into seconds, which are subtracted from
                    // mBaseUtcT, and the result is stored as Unix seconds.
                    if (vVideo == endIndex)
                    {
                        target = 0;
                        try
                        {
                            RiffChunk Chunk = comData.mRiffChunkUtc[vVideo];
                            Chunk.Read();
                            target = BitConverter.ToUInt32(Chunk.Data, 4);
                            DateTime workUtc = comData.mBaseUtcT.AddSeconds(-(long)comData.UtcBaseCount(target));
                            Chunk.Free();
                            DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                            target = (UInt32)(workUtc - baseTime).TotalSeconds;
                            byte[] baseU = BitConverter.GetBytes(target);
                            Array.Copy(baseU, 0, MemArea, 0, 4);
                        }
                        catch
                        {
                            // A failure shows the frame index and the counter read so far; the
                            // chunk is then written with its first 4 bytes unchanged.
                            string msg = string.Format("Pos={0} value={1}", vVideo, target);
                            MessageBox.Show(msg);
                        }
                    }

                    binWriter.Write(size);
                    binWriter.Write(MemArea, 0, (int)size);

                    riffChunkUtc.Free();
                    //gps
                    int GPsize = Convert.ToInt32(comData.mVidToGps[comData.mVidToGps.Count - 1]);//初期化
                    if ((vVideo + 1) < comData.mVidToGps.Count)
                    {
                        GPsize = Convert.ToInt32(comData.mVidToGps[vVideo + 1]);
                    }
                    int t0 = GPsize - Convert.ToInt32(comData.mVidToGps[vVideo]);
                    if (t0 == 0) t0 = (int)UtcSkip;//Gがなかったときは Utcから1秒繰り返します

                    // Copies t0 consecutive GPS chunks starting at gpsOfs, each as FourCC, size
                    // and data.
                    for (int gps = gpsOfs; gps < gpsOfs + t0; gps++)
                    {
                        RiffChunk riffChunkGps = comData.mRiffChunkGps[gps];
                        byte[] bbGps = riffChunkGps.FourCC.ToByteArray();
                        binWriter.Write(bbGps);
                        size = riffChunkGps.ReadInto(ref MemArea);
                        if (size != 0)
                        {
                            binWriter.Write(size);
                            binWriter.Write(MemArea, 0, (int)size);
                            riffChunkGps.Free();
                        }
                    }
                    gpsOfs += t0;
                    // Same counting for the mRiffChunkG list, using mVidToKa.
                    int kaSize = Convert.ToInt32(comData.mVidToKa[comData.mVidToKa.Count - 1]);//初期化
                    if ((vVideo + 1) < comData.mVidToKa.Count)
                    {
                        kaSize = Convert.ToInt32(comData.mVidToKa[vVideo + 1]);
                    }
                    int t1 = kaSize - Convert.ToInt32(comData.mVidToKa[vVideo]);
                    if (t1 == 0) t1 = (int)UtcSkip;//Gがなかったときは Utcから1秒繰り返します
                    for (int ka = kaOfs; ka < kaOfs + t1; ka++)
                    {
                        RiffChunk riffChunkG = comData.mRiffChunkG[ka];
                        byte[] bbka = riffChunkG.FourCC.ToByteArray();
                        binWriter.Write(bbka);
                        size = riffChunkG.ReadInto(ref MemArea);
                        if (size != 0)
                        {
                            binWriter.Write(size);
                            binWriter.Write(MemArea, 0, (int)size);
                            riffChunkG.Free();
                        }
                    }
                    kaOfs += t1;
                    RiffChunk riffChunkVideo = comData.mRiffChunkVideo[vVideo];
                    byte[] bbVideo = riffChunkVideo.FourCC.ToByteArray();
                    binWriter.Write(bbVideo);
                    size = riffChunkVideo.ReadInto(ref MemArea);
                    // Sound chunks and the progress step are handled only when the video chunk has
                    // data.
                    if (size != 0)
                    {
                        binWriter.Write(size);
                        binWriter.Write(MemArea, 0, (int)size);
                        if ((size & 1) == 1)//2バイト境界の奇数は1バイト補充する
                            binWriter.Write((byte)0);
                        riffChunkVideo.Free();
                        Int32 soundSize = Convert.ToInt32(comData.mVidToSon[comData.mVidToSon.Count - 1]);//初期化
                        if ((vVideo + 1) < comData.mVidToSon.Count)
                        {
                            soundSize = Convert.ToInt32(comData.mVidToSon[vVideo + 1]);
                        }
                        // This frame's sound chunks are each aligned to 512 bytes; a count of 0
                        // writes none, with no UtcSkip substitute.
                        int t2 = soundSize - Convert.ToInt32(comData.mVidToSon[vVideo]);
                        for (int sound = sonOfs; sound < sonOfs + t2; sound++)
                        {
                            size512 = (binWriter.BaseStream.Position + 511) & ~511L;
                            binWriter.BaseStream.Position = size512;

                            RiffChunk riffChunkSound = comData.mRiffChunkSound[sound];
                            byte[] bbSound = riffChunkSound.FourCC.ToByteArray();
                            binWriter.Write(bbSound);
                            size = riffChunkSound.ReadInto(ref MemArea);
                            if (size != 0)
                            {
                                binWriter.Write(size);
                                binWriter.Write(MemArea, 0, (int)size);
                                if ((size & 1) == 1)//2バイト境界の奇数は1バイト補充する
                                    binWriter.Write((byte)0);
                                riffChunkSound.Free();
                            }
                        }
                        sonOfs += t2;
                        startProg += offGpc;
                        // Reports only when the integer percentage rises, so at most about 80
                        // progress events are raised.
                        if (progressValueOld < (int)startProg)
                        {
                            if (startProg > 90.0f)//100%にならないようにする
                                startProg = 90.0f;
                            worker.ReportProgress(Convert.ToInt32(startProg));
                            progressValueOld = (int)startProg;
                            System.Threading.Thread.Sleep(1);
                        }
                    }
                }
            }
            // The list size counts everything after the LIST size field, 'movi' included; with
            // offset 480 and the stream ending at 10,488 it is 10,000.
            long fs = binWriter.BaseStream.Position - offset - 8;
            binWriter.BaseStream.Position = offset;
            // LIST
            binWriter.Write(Convert.ToByte('L'));
            binWriter.Write(Convert.ToByte('I'));
            binWriter.Write(Convert.ToByte('S'));
            binWriter.Write(Convert.ToByte('T'));
            binWriter.Write((UInt32)fs);

            worker.ReportProgress(90);
            System.Threading.Thread.Sleep(500);
            return true;
        }

        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // 320*60*4*4 = 307,200 bytes, passed by ref to every ReadInto call.
            byte[] MemArea = new byte[320 * 60 * 4 * 4];
            // Local result, false only after a cancelled MakeMovi, which leads to deleting the
            // output.
            bool mResult = true;
            BackgroundWorker worker = (BackgroundWorker)sender;
            BinaryWriter binWriter = null;
            BinaryReader binReader = null;
            try
            {
                // FileMode.Create truncates any existing file at this path; a failure opening
                // either stream shows the message and ends the worker before any data is copied.
                binWriter = new BinaryWriter(System.IO.File.Open(msaveFilename, FileMode.Create));
                binReader = new BinaryReader(comData.mRecordFile[0].RiffStream);//先頭の録画レコードをコピーする
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            if (binWriter == null)
                return;
            if (binReader == null)
                return;
            // Copies the first 320 bytes of the source header unchanged.
            byte[] hdrListW1 = binReader.ReadBytes(640 / 2);//320
            binWriter.Write(hdrListW1);

            byte[] hdrListW2 = binReader.ReadBytes(16);
            int Counter = 336;
            // Bytes 320 to 335 are kept if they start a JUNK chunk. Otherwise a 16-byte JUNK chunk
            // (size 8, two fill words) is written instead, and the next read restarts at 320, so
            // no source bytes are dropped.
            if (((char)hdrListW2[0] != 'J') || ((char)hdrListW2[1] != 'U') || ((char)hdrListW2[2] != 'N') || ((char)hdrListW2[3] != 'K'))
            {
                //もとになるファイルにJUNKがなかった場合
                binWriter.Write(Convert.ToByte('J'));
                binWriter.Write(Convert.ToByte('U'));
                binWriter.Write(Convert.ToByte('N'));
                binWriter.Write(Convert.ToByte('K'));
                binWriter.Write((UInt32)8);
                binWriter.Write((UInt32)0xAA55AA55);
                binWriter.Write((UInt32)0xAA55AA55);
                Counter = 320;
            }
            else
            {
                binWriter.Write(hdrListW2);
            }
            // A further 144 bytes follow, making the output header 480 bytes: 320 + 16 + 144.
            binReader.BaseStream.Position = Counter;
            byte[] hdrListW3 = binReader.ReadBytes(144);//0-143
            binWriter.Write(hdrListW3);
            // Byte 420 of the copied header is cleared and comData.mUtcId is written at 464; each
            // seek back to the end keeps the movi list after the header.
            binWriter.BaseStream.Position = 420;
            binWriter.Write((byte)0);
            binWriter.BaseStream.Seek(0, SeekOrigin.End);

            binWriter.BaseStream.Position = 464;
            binWriter.Write(comData.mUtcId);
            binWriter.BaseStream.Seek(0, SeekOrigin.End);
            worker.ReportProgress(10);
            // Frames are appended at the current end, 480 when the source supplied the full
            // header.
            mResult &= MakeMovi(binWriter, sender, binWriter.BaseStream.Position, ref MemArea);
            if (mResult)
            {
                // The RIFF size is patched only on success; after a cancel the file is deleted
                // below instead.
                MakeRiff(binWriter);

                BinaryWriter smkWriter = null;
                // Looks in the source file's folder for a file with the same base name and
                // extension .smk; if found, its first 512 bytes are copied to a .smk named after
                // the output.
                DirectoryInfo dir = Directory.GetParent(comData.mFileName);
                string srcSmk = comData.mFileName.Remove(comData.mFileName.LastIndexOf('.'));
                srcSmk += ".smk";
                string dstSmk = msaveFilename.Remove(msaveFilename.LastIndexOf('.'));
                dstSmk += ".smk";
                foreach (FileInfo fi in dir.GetFiles())
                {
                    if (fi.FullName == srcSmk)
                    {
                        using (BinaryReader smkReader = new BinaryReader(File.Open(fi.FullName, FileMode.Open)))
                        {
                            try
                            {
                                smkWriter = new BinaryWriter(File.Open(dstSmk, FileMode.Create));
                            }
                            catch (Exception ex)
                            {
                                // If the .smk cannot be created, the output is closed and the
                                // worker ends without the final 100% report.
                                MessageBox.Show(ex.Message);
                                binWriter.Close();
                                return;
                            }
                            byte[] smkHeader = smkReader.ReadBytes(512);
                            smkWriter.Write(smkHeader);
                            smkWriter.Close();
                            smkReader.Close();
                        }
                    }
                }
            }
            binWriter.Close();

            worker.ReportProgress(100);
            System.Threading.Thread.Sleep(500);
            // A cancelled run removes the partial output.
            if (mResult == false)
                System.IO.File.Delete(msaveFilename);
        }

        /// <summary>
        /// Shows the percentage in the title, right-aligned in four characters (e.g. "  50%完了"),
        /// and in the bar; the reported values lie between 10 and 100.
        /// </summary>
        void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // This function fires on the UI thread so it's safe to edit
            // the UI control directly, no funny business with Control.Invoke :)
            // Update the progressBar with the integer supplied to us from the
            // ReportProgress() function.
            this.Text = String.Format("{0,4}", e.ProgressPercentage) + "%完了";
            progressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs after DoWork returns; a cancelled save has its output deleted before the dialog
        /// closes.
        /// </summary>
        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (mCancrl == true)
            {
                System.IO.File.Delete(msaveFilename);
            }
            System.Threading.Thread.Sleep(500);
            Close();

        }

        /// <summary>
        /// An empty file name closes the dialog with Cancel before any work starts; otherwise the
        /// worker is started here.
        /// </summary>
        private void FormNameSave_Load(object sender, EventArgs e)
        {
            if (msaveFilename.Length == 0)
            {
                this.DialogResult = DialogResult.Cancel;
                Close();
                return;
            }
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Raises the cancel flag so a worker still running when the window closes stops at its
        /// next frame.
        /// </summary>
        private void FormNameSave_FormClosed(object sender, FormClosedEventArgs e)
        {
            mCancrl = true;
        }
    }
}
