/*
 * Reads a recording on a BackgroundWorker, which is started when the dialog loads, while showing
 * its progress. DoWork opens a RiffFile into slot 0 of the caller's array. In time-check mode it
 * reads only the INFO header. In open mode it starts Decord, polls until mEndTh while reporting
 * the stream position as a percentage, and then sorts the movi chunks into the public lists. The
 * Cancel button only sets a flag that the polling loop checks. RunWorkerCompleted turns the error
 * message, the cancel flag and the mode into the DialogResult and, after a full open, writes the
 * time base and the play range into CommonData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DriveRecorderViewer.Forms
{
    /// <summary>
    /// 録画ファイル読込の進捗ダイアログ。
    /// BGMODE_TIME_CHECK: ヘッダ(INFO)を読み、パスワードを確認して mUtcId を設定し Retry で終わる。
    /// BGMODE_OPEN: ファイル全体を解析してチャンクのリストと時刻の基準を作り OK で終わる。
    /// 読めないファイルはメッセージを出して Abort、キャンセルは Cancel。
    /// </summary>
    public class FormBgDialog : Form
    {
        /// <summary>読込モード</summary>
        public enum BGDIALOG_MODE
        {
            BGMODE_TIME_CHECK,
            BGMODE_OPEN
        }

        /// <summary>
        /// Nothing in this class creates these lists; the caller must assign them before
        /// ShowDialog, since the worker only adds to them.
        /// </summary>
        public RiffList ListMovi;
        public RiffList ListHdrl;
        public RiffList ListInfo;

        public List<RiffChunk> ListVideo;
        public List<RiffChunk> ListSound;
        public List<RiffChunk> ListUtc;
        public List<RiffChunk> ListGps;
        public List<RiffChunk> ListG;

        private IContainer components;
        private ProgressBar progressBar1;
        private Button Cancel;
        private Label label1;
        private BackgroundWorker backgroundWorkerOpen;

        /// <summary>
        /// This is the caller's array, so the RiffFile stored in element 0 stays visible to the
        /// caller after the dialog closes.
        /// </summary>
        private RiffFile[] mRecordFile;
        private string mFileName;
        private BGDIALOG_MODE mMode;
        private CommonData comData;
        private bool mCancel;
        /// <summary>
        /// Any non-null value ends the dialog with Abort; this check takes priority over
        /// cancellation.
        /// </summary>
        private string mErrorMessage;
        private byte[] mPassword;

        public FormBgDialog(ref RiffFile[] files, string fileName, BGDIALOG_MODE mode, CommonData com)
        {
            mRecordFile = files;
            mFileName = fileName;
            mMode = mode;
            comData = com;
            InitializeComponent();
        }

        private void FormBgDialog_Load(object sender, EventArgs e)
        {
            // The parse starts on Load, so the progress bar is already on screen while the file is
            // read.
            backgroundWorkerOpen.RunWorkerAsync();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            // The worker stops the parse itself; the dialog closes when it has finished.
            mCancel = true;
        }

        private void backgroundWorkerOpen_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            RiffFile file = new RiffFile();
            mRecordFile[0] = file;
            bool opened = false;
            try
            {
                // A false result means the file has no data, and a FormatException means it is not
                // a recording; either way opened stays false.
                opened = file.OpenFile(mFileName);
                if (!opened)
                {
                    mErrorMessage = "ファイルにデータがありません。";
                }
            }
            catch (FormatException)
            {
                mErrorMessage = "録画ファイルの形式ではありません。";
            }
            catch (Exception ex)
            {
                mErrorMessage = ex.Message;
            }
            if (!opened)
            {
                // OpenFile closes the stream of a file it refuses; a read error can leave it open.
                if (file.RiffStreamNoSeek != null)
                {
                    file.RiffStreamNoSeek.Close();
                }
                return;
            }

            if (mMode == BGDIALOG_MODE.BGMODE_TIME_CHECK)
            {
                // ChildList is walked only after Join returns.
                file.DecordInfo();
                file.Join();
                foreach (RiffList info in file.ChildList)
                {
                    // Read() must return at least 112 because mUtcId takes 4 bytes from data
                    // offset 108, ending at 112; if several INFO lists match, the last one's
                    // values remain.
                    if (info.FCCListType == "INFO" && info.Child.Count > 0 && info.Child[0].Read() >= 112)
                    {
                        // File bytes 420..439 (data 64..83) hold the password, 464..467 (data 108) mUtcId.
                        mPassword = new byte[20];
                        Array.Copy(info.Child[0].Data, 64, mPassword, 0, 20);
                        comData.mUtcId = BitConverter.ToUInt32(info.Child[0].Data, 108);
                        info.Child[0].Free();
                    }
                }
                // Returning with no error makes RunWorkerCompleted take the header-check branch.
                return;
            }

            file.Decord();
            while (!file.mEndTh)
            {
                // On cancel, decoding is stopped and the worker returns with the lists partly
                // filled; mErrorMessage stays null, so the result is Cancel.
                if (mCancel)
                {
                    file.DecordCancel();
                    return;
                }
                // Reads 3,000,000 of 12,000,000 bytes report 25; the loop polls every 50 ms until
                // mEndTh is set.
                bgWorker.ReportProgress((int)(file.RiffStreamNoSeek.Position * 100 / file.RiffStreamNoSeek.Length));
                System.Threading.Thread.Sleep(50);
            }
            bgWorker.ReportProgress(100);

            foreach (RiffList list in file.ChildList)
            {
                if (list.FCCListType == "hdrl")
                {
                    ListHdrl.ChildList.Add(list);
                }
                else if (list.FCCListType == "INFO")
                {
                    ListInfo.ChildList.Add(list);
                }
                else if (list.FCCListType == "movi")
                {
                    ListMovi.ChildList.Add(list);
                    SortChunks(list);
                }
            }
            // Both lists are required because RunWorkerCompleted reads ListUtc[0] and the last
            // time chunk, and the play range ends at ListVideo.Count - 1.
            if (ListVideo.Count == 0 || ListUtc.Count == 0)
            {
                mErrorMessage = "映像または時刻のデータがありません。";
            }
        }

        /// <summary>
        /// Walks the movi chunks in file order into the five lists, and maps each video index to
        /// the first sound chunk after it and to the first GPS and acceleration chunk of its group.
        /// </summary>
        private void SortChunks(RiffList movi)
        {
            comData.mVidToSon = new ArrayList();
            comData.mVidToGps = new ArrayList();
            comData.mVidToKa = new ArrayList();
            int groupGps = 0, groupKa = 0;
            foreach (RiffChunk chunk in movi.Child)
            {
                if (chunk.FourCC == "00dc")
                {
                    ListVideo.Add(chunk);
                    // For the order 02ut, 03gp, 04ka, 00dc, 01wb, 00dc, the first video chunk maps
                    // to sound 0, GPS 0 and acceleration 0, and the second to sound 1.
                    comData.mVidToSon.Add(ListSound.Count);
                    comData.mVidToGps.Add(groupGps);
                    comData.mVidToKa.Add(groupKa);
                }
                else if (chunk.FourCC == "01wb")
                {
                    ListSound.Add(chunk);
                }
                else if (chunk.FourCC == "02ut")
                {
                    ListUtc.Add(chunk);
                    // A time chunk starts a new group, so the GPS and acceleration chunks that
                    // follow it are indexed from the counts at this point.
                    groupGps = ListGps.Count;
                    groupKa = ListG.Count;
                }
                else if (chunk.FourCC == "03gp")
                {
                    ListGps.Add(chunk);
                }
                else if (chunk.FourCC == "04ka")
                {
                    ListG.Add(chunk);
                }
            }
        }

        private void backgroundWorkerOpen_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The {0,4} format pads the number to four characters, for example "  25%完了".
            Text = string.Format("{0,4}", e.ProgressPercentage) + "%完了";
            progressBar1.Value = e.ProgressPercentage;
        }

        private void backgroundWorkerOpen_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // An exception thrown in DoWork outside its try block, such as one from Decord or
                // SortChunks, arrives here and ends the dialog with Abort.
                mErrorMessage = e.Error.Message;
            }
            if (mErrorMessage != null)
            {
                MessageBox.Show(mErrorMessage, "エラー");
                DialogResult = DialogResult.Abort;
            }
            else if (mCancel)
            {
                DialogResult = DialogResult.Cancel;
            }
            else if (mMode == BGDIALOG_MODE.BGMODE_TIME_CHECK)
            {
                // 0 at the first password byte means the file has no password.
                if (mPassword != null && mPassword[0] != 0)
                {
                    // If the user refuses the password, the dialog ends with Cancel and never
                    // reaches Retry.
                    using (FormPasswordComp dlg = new FormPasswordComp(mPassword))
                    {
                        if (dlg.ShowDialog(this) != DialogResult.OK)
                        {
                            DialogResult = DialogResult.Cancel;
                            Close();
                            return;
                        }
                    }
                }
                // Retry rather than OK marks a completed header check, keeping it apart from a
                // full open.
                DialogResult = DialogResult.Retry;
            }
            else
            {
                // Time base from the last time chunk: [0..3] seconds since 1970, [4..7] counter.
                RiffChunk last = ListUtc[ListUtc.Count - 1];
                // Data is valid only between Read and Free, so each time chunk is read, decoded
                // and freed in turn.
                last.Read();
                comData.mUtcBaseCount = BitConverter.ToUInt32(last.Data, 4);
                // The seconds field counts from 1970-01-01 UTC: a value of 86400 gives 1970-01-02
                // 00:00 UTC.
                comData.mBaseUtcT = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(BitConverter.ToUInt32(last.Data, 0));
                last.Free();
                ListUtc[0].Read();
                comData.mTrigerS = BitConverter.ToUInt32(ListUtc[0].Data, 4);
                ListUtc[0].Free();
                // mTrigerS comes from the first time chunk's counter and mTrigerE from the last;
                // mTrigerT starts equal to mTrigerS.
                comData.mTrigerE = comData.mUtcBaseCount;
                comData.mTrigerT = comData.mTrigerS;

                // The play range is set to cover every video frame, from 0 to Count - 1, with
                // playback starting at the first frame.
                comData.SetPlayPosition(0, ListVideo.Count - 1);
                comData.PlayDefaultPos = 0;
                comData.PlayIndex = 0;
                DialogResult = DialogResult.OK;
            }
            Close();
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
            this.progressBar1 = new ProgressBar();
            this.Cancel = new Button();
            this.label1 = new Label();
            this.backgroundWorkerOpen = new BackgroundWorker();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new Point(12, 12);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(366, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // Cancel
            // 
            this.Cancel.Location = new Point(301, 41);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new Size(75, 23);
            this.Cancel.TabIndex = 1;
            this.Cancel.Text = "キャンセル";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new EventHandler(this.Cancel_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 46);
            this.label1.Name = "label1";
            this.label1.Size = new Size(77, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "ファイル読込";
            // 
            // backgroundWorkerOpen
            // 
            this.backgroundWorkerOpen.WorkerReportsProgress = true;
            this.backgroundWorkerOpen.DoWork += new DoWorkEventHandler(this.backgroundWorkerOpen_DoWork);
            this.backgroundWorkerOpen.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerOpen_RunWorkerCompleted);
            this.backgroundWorkerOpen.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorkerOpen_ProgressChanged);
            // 
            // FormBgDialog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(388, 93);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.progressBar1);
            this.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormBgDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "ファイル読込";
            this.Load += new EventHandler(this.FormBgDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
