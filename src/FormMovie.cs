/*
 * Connects the menu and playback buttons to a ClassPlayExec player and a CommonData object, which
 * holds the loaded recording and the current play index. Opening a file goes through
 * comData.Create, passes the resulting chunk lists to playExec, then sizes the track bar and
 * enables the controls. During playback, a 100 ms timer calls setBer with comData.PlayIndex to
 * move the bar and time label. When playback is stopped, setBer and the Paint handler draw the
 * single frame themselves. The graph, map and marker windows are built once in the constructor,
 * owned by this form, and share the same comData. Both save commands stop playback and hand the
 * user's play range to a modal dialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DriveRecorderViewer.Forms;
using DriveRecorderViewer.Properties;

namespace DriveRecorderViewer
{
    /// <summary>
    /// 再生画面(メインフォーム)。録画ファイルを開き、再生・コマ送り・秒送りを行い、
    /// グラフ・走行マップ・マークポイントの各画面と保存を呼び出す。
    /// 映像は ClassPlayExec がフォームの (4,17) に 640x480 で直接描画する。
    /// </summary>
    public class FormMovie : Form
    {
        #region VisualStudio 自動生成コード

        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem menuItemFile;
        private MenuItem menuItemOpen;
        private MenuItem menuItemAviSave;
        private MenuItem menuItemNameSave;
        private MenuItem menuItemSeparator;
        private MenuItem menuItemExit;
        private MenuItem menuItemView;
        private MenuItem menuItemGraph;
        private MenuItem menuItemMap;
        private MenuItem menuItemMarker;
        private MenuItem menuItemFit;
        private Label labelTime;
        private TrackBar trackBarPlay;
        private Label labelStartTime;
        private Label labelEndTime;
        private Button buttonReverse;
        private Button buttonPrevFrame;
        private Button buttonStop;
        private Button buttonNextFrame;
        private Button buttonPlay;
        private Button buttonFast;
        private Button buttonPrevSecond;
        private Button buttonNextSecond;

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
            this.components = new System.ComponentModel.Container();
            this.mainMenu1 = new MainMenu(this.components);
            this.menuItemFile = new MenuItem();
            this.menuItemOpen = new MenuItem();
            this.menuItemAviSave = new MenuItem();
            this.menuItemNameSave = new MenuItem();
            this.menuItemSeparator = new MenuItem();
            this.menuItemExit = new MenuItem();
            this.menuItemView = new MenuItem();
            this.menuItemGraph = new MenuItem();
            this.menuItemMap = new MenuItem();
            this.menuItemMarker = new MenuItem();
            this.menuItemFit = new MenuItem();
            this.labelTime = new Label();
            this.trackBarPlay = new TrackBar();
            this.labelStartTime = new Label();
            this.labelEndTime = new Label();
            this.buttonReverse = new Button();
            this.buttonPrevFrame = new Button();
            this.buttonStop = new Button();
            this.buttonNextFrame = new Button();
            this.buttonPlay = new Button();
            this.buttonFast = new Button();
            this.buttonPrevSecond = new Button();
            this.buttonNextSecond = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarPlay)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new MenuItem[] { this.menuItemFile, this.menuItemView });
            // 
            // menuItemFile
            // 
            this.menuItemFile.Index = 0;
            this.menuItemFile.MenuItems.AddRange(new MenuItem[] { this.menuItemOpen, this.menuItemAviSave, this.menuItemNameSave, this.menuItemSeparator, this.menuItemExit });
            this.menuItemFile.Text = "ファイル(&F)";
            // 
            // menuItemOpen
            // 
            this.menuItemOpen.Index = 0;
            this.menuItemOpen.Text = "開く(&O)...";
            this.menuItemOpen.Click += new EventHandler(this.menuItemOpen_Click);
            // 
            // menuItemAviSave
            // 
            this.menuItemAviSave.Index = 1;
            this.menuItemAviSave.Text = "AVI形式で保存(&V)...";
            this.menuItemAviSave.Click += new EventHandler(this.menuItemAviSave_Click);
            // 
            // menuItemNameSave
            // 
            this.menuItemNameSave.Index = 2;
            this.menuItemNameSave.Text = "名前を付けて保存(&A)...";
            this.menuItemNameSave.Click += new EventHandler(this.menuItemNameSave_Click);
            // 
            // menuItemSeparator
            // 
            this.menuItemSeparator.Index = 3;
            this.menuItemSeparator.Text = "-";
            // 
            // menuItemExit
            // 
            this.menuItemExit.Index = 4;
            this.menuItemExit.Text = "終了(&X)";
            this.menuItemExit.Click += new EventHandler(this.menuItemExit_Click);
            // 
            // menuItemView
            // 
            this.menuItemView.Index = 1;
            this.menuItemView.MenuItems.AddRange(new MenuItem[] { this.menuItemGraph, this.menuItemMap, this.menuItemMarker, this.menuItemFit });
            this.menuItemView.Text = "表示(&V)";
            // 
            // menuItemGraph
            // 
            this.menuItemGraph.Index = 0;
            this.menuItemGraph.Text = "グラフ(&G)";
            this.menuItemGraph.Click += new EventHandler(this.menuItemGraph_Click);
            // 
            // menuItemMap
            // 
            this.menuItemMap.Index = 1;
            this.menuItemMap.Text = "走行マップ(&M)";
            this.menuItemMap.Click += new EventHandler(this.menuItemMap_Click);
            // 
            // menuItemMarker
            // 
            this.menuItemMarker.Index = 2;
            this.menuItemMarker.Text = "マークポイント(&P)";
            this.menuItemMarker.Click += new EventHandler(this.menuItemMarker_Click);
            // 
            // menuItemFit
            // 
            this.menuItemFit.Index = 3;
            this.menuItemFit.Text = "画面に合わせる(&S)";
            this.menuItemFit.Click += new EventHandler(this.menuItemFit_Click);
            // 
            // labelTime
            // 
            this.labelTime.Location = new Point(4, 2);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new Size(640, 13);
            this.labelTime.TabIndex = 0;
            this.labelTime.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // trackBarPlay
            // 
            this.trackBarPlay.AutoSize = false;
            this.trackBarPlay.Location = new Point(4, 500);
            this.trackBarPlay.Maximum = 0;
            this.trackBarPlay.Name = "trackBarPlay";
            this.trackBarPlay.Size = new Size(640, 26);
            this.trackBarPlay.TabIndex = 1;
            this.trackBarPlay.TickStyle = TickStyle.None;
            this.trackBarPlay.Scroll += new EventHandler(this.trackBarPlay_Scroll);
            // 
            // labelStartTime
            // 
            this.labelStartTime.Location = new Point(4, 528);
            this.labelStartTime.Name = "labelStartTime";
            this.labelStartTime.Size = new Size(200, 16);
            this.labelStartTime.TabIndex = 2;
            // 
            // labelEndTime
            // 
            this.labelEndTime.Location = new Point(444, 528);
            this.labelEndTime.Name = "labelEndTime";
            this.labelEndTime.Size = new Size(200, 16);
            this.labelEndTime.TabIndex = 3;
            this.labelEndTime.TextAlign = ContentAlignment.TopRight;
            // 
            // buttonReverse
            // 
            this.buttonReverse.Location = new Point(4, 550);
            this.buttonReverse.Name = "buttonReverse";
            this.buttonReverse.Size = new Size(75, 23);
            this.buttonReverse.TabIndex = 4;
            this.buttonReverse.Text = "逆再生";
            this.buttonReverse.UseVisualStyleBackColor = true;
            this.buttonReverse.Click += new EventHandler(this.buttonReverse_Click);
            // 
            // buttonPrevFrame
            // 
            this.buttonPrevFrame.Location = new Point(84, 550);
            this.buttonPrevFrame.Name = "buttonPrevFrame";
            this.buttonPrevFrame.Size = new Size(75, 23);
            this.buttonPrevFrame.TabIndex = 5;
            this.buttonPrevFrame.Text = "コマ戻し";
            this.buttonPrevFrame.UseVisualStyleBackColor = true;
            this.buttonPrevFrame.Click += new EventHandler(this.buttonPrevFrame_Click);
            // 
            // buttonStop
            // 
            this.buttonStop.Location = new Point(164, 550);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new Size(75, 23);
            this.buttonStop.TabIndex = 6;
            this.buttonStop.Text = "停止";
            this.buttonStop.UseVisualStyleBackColor = true;
            this.buttonStop.Click += new EventHandler(this.buttonStop_Click);
            // 
            // buttonNextFrame
            // 
            this.buttonNextFrame.Location = new Point(244, 550);
            this.buttonNextFrame.Name = "buttonNextFrame";
            this.buttonNextFrame.Size = new Size(75, 23);
            this.buttonNextFrame.TabIndex = 7;
            this.buttonNextFrame.Text = "コマ送り";
            this.buttonNextFrame.UseVisualStyleBackColor = true;
            this.buttonNextFrame.Click += new EventHandler(this.buttonNextFrame_Click);
            // 
            // buttonPlay
            // 
            this.buttonPlay.Location = new Point(324, 550);
            this.buttonPlay.Name = "buttonPlay";
            this.buttonPlay.Size = new Size(75, 23);
            this.buttonPlay.TabIndex = 8;
            this.buttonPlay.Text = "再生";
            this.buttonPlay.UseVisualStyleBackColor = true;
            this.buttonPlay.Click += new EventHandler(this.buttonPlay_Click);
            // 
            // buttonFast
            // 
            this.buttonFast.Location = new Point(404, 550);
            this.buttonFast.Name = "buttonFast";
            this.buttonFast.Size = new Size(75, 23);
            this.buttonFast.TabIndex = 9;
            this.buttonFast.Text = "早送り";
            this.buttonFast.UseVisualStyleBackColor = true;
            this.buttonFast.Click += new EventHandler(this.buttonFast_Click);
            // 
            // buttonPrevSecond
            // 
            this.buttonPrevSecond.Location = new Point(489, 550);
            this.buttonPrevSecond.Name = "buttonPrevSecond";
            this.buttonPrevSecond.Size = new Size(75, 23);
            this.buttonPrevSecond.TabIndex = 10;
            this.buttonPrevSecond.Text = "前の秒";
            this.buttonPrevSecond.UseVisualStyleBackColor = true;
            this.buttonPrevSecond.Click += new EventHandler(this.buttonPrevSecond_Click);
            // 
            // buttonNextSecond
            // 
            this.buttonNextSecond.Location = new Point(569, 550);
            this.buttonNextSecond.Name = "buttonNextSecond";
            this.buttonNextSecond.Size = new Size(75, 23);
            this.buttonNextSecond.TabIndex = 11;
            this.buttonNextSecond.Text = "次の秒";
            this.buttonNextSecond.UseVisualStyleBackColor = true;
            this.buttonNextSecond.Click += new EventHandler(this.buttonNextSecond_Click);
            // 
            // FormMovie
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(648, 580);
            this.Controls.Add(this.labelTime);
            this.Controls.Add(this.trackBarPlay);
            this.Controls.Add(this.labelStartTime);
            this.Controls.Add(this.labelEndTime);
            this.Controls.Add(this.buttonReverse);
            this.Controls.Add(this.buttonPrevFrame);
            this.Controls.Add(this.buttonStop);
            this.Controls.Add(this.buttonNextFrame);
            this.Controls.Add(this.buttonPlay);
            this.Controls.Add(this.buttonFast);
            this.Controls.Add(this.buttonPrevSecond);
            this.Controls.Add(this.buttonNextSecond);
            this.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.Name = "FormMovie";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ドライブレコーダー ビューア";
            this.Load += new EventHandler(this.FormMovie_Load);
            this.Paint += new PaintEventHandler(this.FormMovie_Paint);
            this.FormClosing += new FormClosingEventHandler(this.FormMovie_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.trackBarPlay)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Shadow mShadow;
        /// <summary>
        /// Shared by playExec, the three sub-windows and every dialog created here, so they all
        /// read and move the same play position.
        /// </summary>
        internal CommonData comData;
        internal ClassPlayExec playExec;
        private MultimediaTimer mmTimer;
        internal FormGCiew0385 formGCiew;
        internal FormMarker formMarker;
        internal FormGoogleMapView formGoogleMap;

        public FormMovie(Shadow shadow)
        {
            mShadow = shadow;
            InitializeComponent();

            // comData must exist before PlaySetup and the sub-window constructors, which all take
            // it, and MainImage must be set before PlaySetup receives it.
            comData = new CommonData(this);
            comData.MainImage = new Bitmap(640, 480);
            playExec = new ClassPlayExec();
            playExec.PlaySetup(comData.MainImage, this, comData);

            formGCiew = new FormGCiew0385(comData);
            formGCiew.Owner = this;
            formMarker = new FormMarker(comData);
            formMarker.Owner = this;
            formGoogleMap = new FormGoogleMapView(comData);
            formGoogleMap.Owner = this;

            // With an Interval of 100 ms, the bar and time label are refreshed about ten times a
            // second while the play thread runs.
            mmTimer = new MultimediaTimer();
            mmTimer.SynchronizingObject = this;
            mmTimer.Interval = 100;
            mmTimer.Elapsed += new EventHandler(this.mmTimer_Elapsed);

            // Runs last because it calls formMarker.Init and formGCiew.Init, so those forms must
            // already exist; every file-dependent control starts disabled.
            FormControlEnable(false);
        }

        private void FormMovie_Load(object sender, EventArgs e)
        {
            // The timer starts on Load rather than in the constructor and is stopped again in
            // FormMovie_FormClosing.
            mmTimer.Start();
        }

        /// <summary>
        /// 録画ファイルを開く。読込に成功すると映像を設定し、マークポイントを読み、操作を有効にする。
        /// </summary>
        internal void FileOpen(string fileName)
        {
            // Playback is stopped before the recording held by comData is replaced.
            playExec.PlayStop();
            // On any result other than OK, the method returns before FormControlEnable, so the
            // controls keep their previous enabled state.
            if (comData.Create(fileName) != DialogResult.OK)
            {
                return;
            }
            // Only the first RiffFile in mRecordFile is handed to the player.
            playExec.SetVideoData(comData.mRiffChunkVideo, comData.mRiffChunkSound, comData.mRiffListHdrl, comData.mRecordFile[0]);
            comData.MakerFileOpen();
            // The bar value is a video chunk index: 300 video chunks give a range of 0..299.
            trackBarPlay.Maximum = comData.mRiffChunkVideo.Count - 1;
            setBer(comData.PlayIndex);
            FormControlEnable(true);
            int min = 0, max = 0;
            // The labels show the start and end times of the user range held in comData.
            comData.GetPlayUserPos(ref min, ref max);
            setBerRange(min, max);
            // The directory is only stored in the settings object here; it is written to disk by
            // Settings.Default.Save in FormMovie_FormClosing.
            Settings.Default.LastReadPath = Path.GetDirectoryName(fileName);
        }

        /// <summary>
        /// 再生位置をバーに反映し、停止中はそのコマを表示する
        /// </summary>
        public void setBer(int index)
        {
            // An index outside the bar's range leaves the bar where it is, since assigning it to
            // TrackBar.Value would throw; the frame and time label are still updated for that
            // index.
            if (trackBarPlay.Minimum <= index && index <= trackBarPlay.Maximum)
            {
                trackBarPlay.Value = index;
            }
            // While the play thread runs it draws frames itself, so this path draws a single frame
            // only when playback is stopped.
            if (!playExec.mVideoThreadSts)
            {
                playExec.PlayOneShot(index);
            }
            DateTime time = new DateTime();
            // A negative result means no time is available for the position, and the label keeps
            // its previous text.
            if (comData.PlayCurrentPosTime(ref time) >= 0)
            {
                labelTime.Text = time.ToString("yyyy/MM/dd HH:mm:ss");
            }
        }

        /// <summary>
        /// 再生範囲の開始・終了時刻を表示する
        /// </summary>
        public void setBerRange(int min, int max)
        {
            DateTime time = new DateTime();
            // Both labels are filled from the user range kept in comData; each label is left
            // unchanged when its lookup returns a negative value.
            if (comData.PlayMinPosTime(PlayTimeMin.USER_START, ref time) >= 0)
            {
                labelStartTime.Text = time.ToString("yyyy/MM/dd HH:mm:ss");
            }
            if (comData.PlayMaxPosTime(PlayTimeMax.USER_END, ref time) >= 0)
            {
                labelEndTime.Text = time.ToString("yyyy/MM/dd HH:mm:ss");
            }
        }

        /// <summary>
        /// 走行マップを隠す(再生範囲が変わると古くなるため)
        /// </summary>
        public void FormGoogleHide()
        {
            formGoogleMap.Hide();
        }

        public FormGoogleMapView GetformGoogleMap()
        {
            return formGoogleMap;
        }

        /// <summary>
        /// 録画ファイルが必要な操作の有効・無効を切り替える
        /// </summary>
        public void FormControlEnable(bool bEnable)
        {
            trackBarPlay.Enabled = bEnable;
            buttonReverse.Enabled = bEnable;
            buttonPrevFrame.Enabled = bEnable;
            buttonStop.Enabled = bEnable;
            buttonNextFrame.Enabled = bEnable;
            buttonPlay.Enabled = bEnable;
            buttonFast.Enabled = bEnable;
            buttonPrevSecond.Enabled = bEnable;
            buttonNextSecond.Enabled = bEnable;
            menuItemAviSave.Enabled = bEnable;
            menuItemNameSave.Enabled = bEnable;
            menuItemGraph.Enabled = bEnable;
            menuItemMap.Enabled = bEnable;
            menuItemMarker.Enabled = bEnable;
            // formMarker follows the flag both ways. formGCiew is only reset here when disabling;
            // it is switched on in menuItemGraph_Click once the graph data has been read.
            formMarker.Init(bEnable);
            if (!bEnable)
            {
                formGCiew.Init(false);
                labelTime.Text = "";
                labelStartTime.Text = "";
                labelEndTime.Text = "";
            }
        }

        private void mmTimer_Elapsed(object sender, EventArgs e)
        {
            // Runs only during playback; stopped states are redrawn by the buttons, the scroll
            // handler and Paint.
            if (playExec.mVideoThreadSts)
            {
                setBer(comData.PlayIndex);
            }
        }

        private void FormMovie_Paint(object sender, PaintEventArgs e)
        {
            // The frame is drawn straight onto the form, so a repaint draws it again.
            if (trackBarPlay.Enabled && !playExec.mVideoThreadSts)
            {
                playExec.PlayOneShot(comData.PlayIndex);
            }
        }

        private void FormMovie_FormClosing(object sender, FormClosingEventArgs e)
        {
            playExec.PlayClose();
            mmTimer.Stop();
            formGCiew.Init(false);
            // The graph window's position is saved only if its handle was ever created, that is,
            // if it has been shown at least once.
            if (formGCiew.IsHandleCreated)
            {
                Settings.Default.FormGciewPos = formGCiew.Location;
            }
            // This also persists LastReadPath and LastWritePath, which were set in FileOpen and
            // SaveFileName.
            Settings.Default.Save();
        }

        #region メニュー
        private void menuItemOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "録画ファイル(*.avi;*.rec)|*.avi;*.rec";
                dlg.InitialDirectory = comData.OpenCurrentDirectory();
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    FileOpen(dlg.FileName);
                }
            }
        }

        private void menuItemAviSave_Click(object sender, EventArgs e)
        {
            string fileName = SaveFileName("AVIファイル(*.avi)|*.avi");
            if (fileName != null)
            {
                AviSave(fileName);
            }
        }

        private void menuItemNameSave_Click(object sender, EventArgs e)
        {
            // The filter follows mRecFlag, so the copy keeps the same extension as the loaded
            // recording, .rec or .avi.
            string fileName = SaveFileName(comData.mRecFlag ? "録画ファイル(*.rec)|*.rec" : "録画ファイル(*.avi)|*.avi");
            if (fileName != null)
            {
                NameSave(fileName);
            }
        }

        /// <summary>
        /// 再生範囲を AVI 形式で保存する
        /// </summary>
        internal void AviSave(string fileName)
        {
            int start = 0, end = 0;
            // Playback is stopped before the user range is read and the dialog opens.
            playExec.PlayStop();
            comData.GetPlayUserPos(ref start, ref end);
            FormAviSave dlg = new FormAviSave(comData);
            dlg.msaveFilename = fileName;
            dlg.mRecordFile = comData.mRecordFile;
            dlg.startIndex = start;
            // The range is end-exclusive here: start 10 and end 19 give MaxCount 9.
            dlg.endIndex = end;
            // The end frame's video is not written (index < endIndex).
            dlg.MaxCount = end - start;
            // No owner: the worker may still close the dialog after a cancel has returned.
            dlg.ShowDialog();
        }

        /// <summary>
        /// 再生範囲を録画ファイルの形式のまま保存する
        /// </summary>
        internal void NameSave(string fileName)
        {
            int start = 0, end = 0;
            playExec.PlayStop();
            comData.GetPlayUserPos(ref start, ref end);
            FormNameSave dlg = new FormNameSave(comData);
            dlg.msaveFilename = fileName;
            dlg.mRecordFile = comData.mRecordFile;
            dlg.startIndex = start;
            dlg.endIndex = end;
            // The range is end-inclusive here: start 10 and end 19 give MaxIndex 10, compared with
            // 9 in AviSave.
            dlg.MaxIndex = end - start + 1;
            // No owner: the worker may still close the dialog after a cancel has returned.
            dlg.ShowDialog();
        }

        /// <summary>
        /// 保存先を尋ねる。キャンセルのときは null。
        /// </summary>
        private string SaveFileName(string filter)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = filter;
                dlg.InitialDirectory = comData.WriteCurrentDirectory();
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return null;
                }
                // The write directory is remembered only when the user confirms with OK.
                Settings.Default.LastWritePath = Path.GetDirectoryName(dlg.FileName);
                return dlg.FileName;
            }
        }

        private void menuItemExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void menuItemGraph_Click(object sender, EventArgs e)
        {
            // The graph data is read once per ReadSettingGraphComp. A cancelled or failed read
            // leaves the flag false, so the next click tries the read again.
            if (!comData.ReadSettingGraphComp)
            {
                FormReadSetProgress dlg = new FormReadSetProgress(comData, FormReadSetProgress.READSETTING_MODE.READSETTING_GRAPH);
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                comData.ReadSettingGraphComp = true;
                // The graph form is enabled only after its data has been read.
                formGCiew.Init(true);
            }
            formGCiew.Show();
            formGCiew.Activate();
        }

        private void menuItemMap_Click(object sender, EventArgs e)
        {
            if (!comData.ReadSettingGMapsComp)
            {
                FormReadSetProgress dlg = new FormReadSetProgress(comData, FormReadSetProgress.READSETTING_MODE.READSETTING_GMAPS);
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // Unlike the graph branch, the map form gets no Init call after the read.
                comData.ReadSettingGMapsComp = true;
            }
            formGoogleMap.Show();
            formGoogleMap.Activate();
        }

        private void menuItemMarker_Click(object sender, EventArgs e)
        {
            formMarker.Show();
            formMarker.Activate();
        }

        private void menuItemFit_Click(object sender, EventArgs e)
        {
            // The check mark is toggled first, and its new state is what the player receives.
            menuItemFit.Checked = !menuItemFit.Checked;
            playExec.PlayFit(menuItemFit.Checked);
        }
        #endregion

        #region 再生操作
        private void buttonPlay_Click(object sender, EventArgs e)
        {
            // The first argument sets the direction (false in buttonReverse_Click), the second the
            // start index, and the third the speed that buttonFast_Click doubles.
            playExec.PlayStart(true, comData.PlayIndex, 1);
        }

        private void buttonFast_Click(object sender, EventArgs e)
        {
            // Each press doubles the speed; ClassPlayExec caps it.
            playExec.PlayStart(true, comData.PlayIndex, Math.Max(playExec.videoInc, 1) * 2);
        }

        private void buttonReverse_Click(object sender, EventArgs e)
        {
            playExec.PlayStart(false, comData.PlayIndex, 1);
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            playExec.PlayStop();
            // Redraws the stopped frame and updates the bar and time label.
            setBer(comData.PlayIndex);
        }

        private void buttonNextFrame_Click(object sender, EventArgs e)
        {
            playExec.PlayStop();
            // No range check is made here: at frame 0, frame back passes -1 and at the last frame,
            // frame forward passes one past the end, both to the PlayIndexLoop setter.
            comData.PlayIndexLoop = comData.PlayIndex + 1;
        }

        private void buttonPrevFrame_Click(object sender, EventArgs e)
        {
            playExec.PlayStop();
            comData.PlayIndexLoop = comData.PlayIndex - 1;
        }

        private void buttonNextSecond_Click(object sender, EventArgs e)
        {
            MoveSecond(TimeFindType.next);
        }

        private void buttonPrevSecond_Click(object sender, EventArgs e)
        {
            MoveSecond(TimeFindType.back);
        }

        /// <summary>
        /// 前後の秒の先頭コマへ移動する
        /// </summary>
        private void MoveSecond(TimeFindType type)
        {
            playExec.PlayStop();
            DateTime time = new DateTime();
            // Looks up the first frame of the next or previous second, starting from the current
            // index; the time returned in the ref argument is not used.
            comData.PlayIndexEx = comData.PlayTimeFindIndex(TimeFindMode.start, comData.PlayIndex, type, ref time);
        }

        private void trackBarPlay_Scroll(object sender, EventArgs e)
        {
            playExec.PlayStop();
            // The scroll handler writes through PlayIndexTL, whereas the frame buttons use
            // PlayIndexLoop and MoveSecond uses PlayIndexEx.
            comData.PlayIndexTL = trackBarPlay.Value;
        }
        #endregion
    }
}
