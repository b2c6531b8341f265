/*
 * Progress dialog that runs one of two loads on a background worker: the map view building its
 * page from the GPS chunks, or the graph data list decoding the G chunks. Each mode starts the
 * work in another object, then polls its index every millisecond and turns it into a percentage
 * capped at 100. Cancel raises a flag that the poll loop sees; it then cancels the started work
 * and returns false. The dialog ends with OK only when the worker returned true without an error.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DriveRecorderViewer.Forms
{
    public class FormReadSetProgress : Form
    {
        /// <summary>読込設定取得モード</summary>
        public enum READSETTING_MODE
        {
            READSETTING_GRAPH,
            READSETTING_GMAPS
        }
        /// <summary>コンストラクタ</summary>
        /// <param name="com">コモンデータ</param>
        /// <param name="mode">読込設定取得モード</param>
        public FormReadSetProgress(CommonData com, READSETTING_MODE mode)
        {
            comData = com;
            StartPosition = FormStartPosition.CenterParent;
            readMode = mode;
            InitializeComponent();
        }
        private IContainer components;
        private ProgressBar progressBar1;
        private Button Cancel;
        private Label label1;
        private BackgroundWorker backgroundWorkerGraphGMaps;
        private CommonData comData;
        private bool mCancel;
        private READSETTING_MODE readMode;
        private FormGoogleMapView google;
        private int googleIndex;
        private int googleCount;
        /// <summary>
        /// The index comes from the map form and is divided by comData.PlayRangeG: with a range of
        /// 400 and index 100 the bar shows 25. A zero range returns true at once, before any
        /// division. FormGoogleMapView_SetHtmlJoin is called on both the finished and the cancelled
        /// path.
        /// </summary>
        private bool bgmode_googlemap(object sender)
        {
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            google = comData.mMainForm.GetformGoogleMap();
            int percentComplete = 0;
            googleIndex = google.progressIndex();
            googleCount = comData.PlayRangeG;
            if (googleCount == 0) return true;
            google.mCancel = false;
            google.FormGoogleMapView_SetHtml(comData.mRiffChunkGps);
            while (true)
            {
                googleIndex = google.progressIndex();
                percentComplete = googleIndex * 100 / googleCount;
                if (percentComplete >= 100)
                    percentComplete = 100;
                bgWorker.ReportProgress(percentComplete);
                if (percentComplete >= 100) break;
                if (mCancel == true)
                {
                    google.mCancel = true;
                    google.FormGoogleMapView_SetHtmlJoin();
                    return false;
                }
                System.Threading.Thread.Sleep(1);
            }
            google.FormGoogleMapView_SetHtmlJoin();
            return true;
        }

        /// <summary>
        /// Same polling as the map mode, against comData.mRiffChunkG.Count. An empty list returns
        /// true right after CreateGraphDataStart, with no join. A cancel calls
        /// ClassGraphDataDecodeCancel instead of CreateGraphDataJoin.
        /// </summary>
        private bool bgmode_gccrate(object sender)
        {
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            ClassGraphDataList.Instance.CreateGraphDataStart(comData);
            int i = 0;
            int graphCount = 0;
            int percentComplete = 0;
            graphCount = comData.mRiffChunkG.Count;
            if (graphCount == 0) return true;
            while (true)
            {
                i = ClassGraphDataList.Instance.ClassGraphDataDecodeIndex();
                percentComplete = i * 100 / graphCount;
                if (percentComplete >= 100)
                    percentComplete = 100;
                bgWorker.ReportProgress(percentComplete);
                if (percentComplete >= 100) break;
                if (mCancel == true)
                {
                    ClassGraphDataList.Instance.ClassGraphDataDecodeCancel();
                    return false;
                }
                System.Threading.Thread.Sleep(1);
            }
            ClassGraphDataList.Instance.CreateGraphDataJoin();
            return true;
        }
        /// <summary>
        /// Closes at once; the worker keeps running until its next poll sees mCancel.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            mCancel = true;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// e.Result carries the chosen mode's bool back to the completion handler.
        /// </summary>
        private void backgroundWorkerGraphGMaps_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bgWorker = (BackgroundWorker)sender;
            if (readMode == READSETTING_MODE.READSETTING_GMAPS)
            {
                e.Result = bgmode_googlemap(sender);
                return;
            }
            if (readMode == READSETTING_MODE.READSETTING_GRAPH)
            {
                e.Result = bgmode_gccrate(sender);
                return;
            }
        }

        /// <summary>
        /// Tests e.Error before e.Result, since RunWorkerCompletedEventArgs.Result throws when the
        /// run ended in an exception.
        /// </summary>
        private void backgroundWorkerGraph_RunWorkerCompleted(
            object sender, RunWorkerCompletedEventArgs e)
        {
            // Only a read that ran to its end without an error has the data ready.
            DialogResult = (e.Error == null && (bool)e.Result) ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

        private void FormReadSetProgress_Load(object sender, EventArgs e)
        {
            backgroundWorkerGraphGMaps.RunWorkerAsync();
        }

        /// <summary>
        /// Both poll loops cap the value at 100, so it stays within the bar's default range of 0 to
        /// 100.
        /// </summary>
        private void backgroundWorkerGraphGMaps_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Text = string.Format("{0,4}", e.ProgressPercentage) + "%完了";
            progressBar1.Value = e.ProgressPercentage;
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
            this.backgroundWorkerGraphGMaps = new BackgroundWorker();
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
            this.Cancel.DialogResult = DialogResult.Cancel;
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
            this.label1.Size = new Size(53, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "詳細表示";
            // 
            // backgroundWorkerGraphGMaps
            // 
            this.backgroundWorkerGraphGMaps.WorkerReportsProgress = true;
            this.backgroundWorkerGraphGMaps.DoWork += new DoWorkEventHandler(this.backgroundWorkerGraphGMaps_DoWork);
            this.backgroundWorkerGraphGMaps.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerGraph_RunWorkerCompleted);
            this.backgroundWorkerGraphGMaps.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorkerGraphGMaps_ProgressChanged);
            // 
            // FormReadSetProgress
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(388, 93);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.progressBar1);
            this.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormReadSetProgress";
            this.ShowIcon = false;
            this.Text = "ReadSetProgress";
            this.Load += new EventHandler(this.FormReadSetProgress_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
