/*
 * Shows up to ten marker times from comData.mMarkData as numbered buttons with time labels. The
 * user picks one and sets how many seconds before (Ta) and after (Tb) it to play, and OK passes
 * the matching play-list indices to comData.SetPlayUserPos. Init(true) reads the file's first and
 * last offsets, then MakerFileOpen fills the labels while DateRangeCheck works out each marker's
 * limits and defaults. ControlSelected keeps mCurrentIndex on the highlighted list entry, and
 * every box and button handler reads and writes that entry's user, last-committed and default
 * values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DriveRecorderViewer.Properties;
using DriveRecorderViewer.Forms;

namespace DriveRecorderViewer
{
    /// <summary>
    /// Form whose state lives in listItemSelect, one SelectItem per ManualNo button, plus the file
    /// range read in Init; a user close becomes a Hide so the same instance and its marker list can
    /// be shown again.
    /// </summary>
    public class FormMarker0385 : Form
    {
        private ClassDebugLog dlog;
        private CommonData comData;
        /// <summary>
        /// File's first offset, filled by Init from PlayMinPosOffset(FILE_TOP); the V in
        /// DateRangeCheck's range comments.
        /// </summary>
        private uint mTtUtcOffset;
        /// <summary>
        /// File's last offset from PlayMaxPosOffset(FILE_LAST); the E in DateRangeCheck's range
        /// comments.
        /// </summary>
        private uint mTeUtcOffset;
        private DateTime baseT;
        /// <summary>
        /// Index into listItemSelect of the highlighted marker, or -1 when none; handlers that
        /// index the list check it first.
        /// </summary>
        private int mCurrentIndex;
        /// <summary>
        /// Callback raised after the form hides on a user close; when null it is skipped.
        /// </summary>
        private MarkerEvent dialogEvent;
        /// <summary>
        /// One entry per ManualNo button found in the constructor, kept in the group box's Controls
        /// order.
        /// </summary>
        List<SelectItem> listItemSelect;
        
        /****************************************************************************
         * ｺﾝｽﾄﾗｸﾀ
         *  <<IN>>  com     共通データのインスタンス
        ****************************************************************************/
        public FormMarker0385( CommonData com )
        {
            comData = com;
            dlog = new ClassDebugLog(this);

            baseT = DateTime.Parse("1/1/1970 00:00:00");

            InitializeComponent();

            listItemSelect = new List<SelectItem>();
            mCurrentIndex = -1;

            // The group box holds its controls in the order InitializeComponent added them,
            // ManualNo10 first down to ManualNo1, so listItemSelect[0] is No.10 and mCurrentIndex
            // follows that order.
            foreach (Control c in this.groupBoxManualSetting.Controls)
            {
                // Matches only the ten buttons: the label names read "ManualTimeNo", which does
                // not contain "ManualNo".
                if (c.Name.Contains("ManualNo") == true)
                {
                    SelectItem item = new SelectItem();
                    item.numLabel = c;
                    // Takes the number suffix, e.g. "ManualNo7" gives "7", to find the partner
                    // label labelManualTimeNo7; indexing [0] needs every button to have such a
                    // label.
                    string strNum = c.Name.Substring("ManualNo".Length, c.Name.Length - "ManualNo".Length);
                    Control[] timeLabels = this.groupBoxManualSetting.Controls.Find("labelManualTimeNo" + strNum, true);
                    item.timeLabel = timeLabels[0];
                    item.fSelected = false;
                    listItemSelect.Add(item);
                    // Both controls stay disabled until MakerFileOpen copies the marker's enable
                    // flag into the item.
                    item.numLabel.Enabled = false;
                    item.timeLabel.Enabled = false;
                }
            }
            this.buttonCancel.Enabled = false;
        }
        
        /****************************************************************************
         * ｵｰﾌﾟﾝ
        ****************************************************************************/
        public void Init(bool bEnable)
        {
            // OK stays off until ControlSelected picks a marker.
            this.buttonOk.Enabled = false;
            this.buttonCancel.Enabled = true;

            // false clears the selection, blanks all ten time labels and disables the ten number
            // buttons; the items' bEnable flags are left as they were.
            if (bEnable == false)
            {//ﾌｧｲﾙ選択解除
                AllNoSelect();
                this.labelManualTimeNo1.Text = "";
                this.labelManualTimeNo2.Text = "";
                this.labelManualTimeNo3.Text = "";
                this.labelManualTimeNo4.Text = "";
                this.labelManualTimeNo5.Text = "";
                this.labelManualTimeNo6.Text = "";
                this.labelManualTimeNo7.Text = "";
                this.labelManualTimeNo8.Text = "";
                this.labelManualTimeNo9.Text = "";
                this.labelManualTimeNo10.Text = "";
                this.ManualNo1.Enabled = false;
                this.ManualNo2.Enabled = false;
                this.ManualNo3.Enabled = false;
                this.ManualNo4.Enabled = false;
                this.ManualNo5.Enabled = false;
                this.ManualNo6.Enabled = false;
                this.ManualNo7.Enabled = false;
                this.ManualNo8.Enabled = false;
                this.ManualNo9.Enabled = false;
                this.ManualNo10.Enabled = false;
                return;
            }
            // These ref calls fill the start and end offsets that DateRangeCheck compares every
            // marker against, so they must run before MakerFileOpen.
            comData.PlayMinPosOffset(PlayTimeMin.FILE_TOP, ref mTtUtcOffset);
            comData.PlayMaxPosOffset(PlayTimeMax.FILE_LAST, ref mTeUtcOffset);

            // Both boxes go back to 10 and are disabled because nothing is selected yet.
            this.TimeRangeControl(false, 10, 10);
            MakerFileOpen();
            return;
        }

        /****************************************************************************
         * ﾌｧｲﾙ読み込み処理
        ****************************************************************************/
        void MakerFileOpen()
        {
            this.buttonUndo.Enabled = false;
            this.buttonCancel.Enabled = false;

            int i = 0;
            int No = 0;
            string strControlName = null;

            // Walks the arrays from index 9 down to 0 and numbers only filled slots (non-zero
            // tick, non-null text), so the highest filled index lands in label 1; e.g. with only
            // autoTick[9] and autoTick[7] set, No1 gets index 9 and No2 gets index 7.
            for (i = 9, No = 1; i >= 0; i--)
            {//自動ﾏｰｶｰ処理
                if (comData.mMarkData.autoTick[i] != 0 && comData.mMarkData.autoTimeStr[i] != null)
                {
                    strControlName = "labelAutoTimeNo" + No++;
                    // FindControl returns null when no list item's time label has this name, and
                    // the slot is then skipped without touching any control.
                    SelectItem item = FindControl(strControlName);
                    if (item != null)
                    {
                        item.TsUtcOffset = comData.mMarkData.autoTick[i];
                        item.timeLabel.Text = comData.mMarkData.autoTimeStr[i];
                        // Sets this marker's Ta/Tb limits and defaults and resets its edited and
                        // committed values; the marker's enable flag becomes bEnable, which then
                        // drives both controls' Enabled.
                        DateRangeCheck(item, comData.mMarkData.autoTsEnable[i]);
                        item.timeLabel.Enabled = item.numLabel.Enabled = item.bEnable;
                    }
                }
            }
            // Same numbering for manual markers, e.g. manuTick[9] and manuTick[6] set with [8] and
            // [7] zero puts index 9 in labelManualTimeNo1 and index 6 in labelManualTimeNo2;
            // labels past the filled count keep their old text.
            for (i = 9, No = 1; i >= 0; i--)
            {//手動ﾏｰｶｰ処理
                if (comData.mMarkData.manuTick[i] != 0 && comData.mMarkData.manuTimeStr[i] != null)
                {
                    strControlName = "labelManualTimeNo" + No++;
                    SelectItem item = FindControl(strControlName);
                    if (item != null)
                    {
                        item.TsUtcOffset = comData.mMarkData.manuTick[i];
                        item.timeLabel.Text = comData.mMarkData.manuTimeStr[i];
                        DateRangeCheck(item, comData.mMarkData.manuTsEnable[i]);
                        item.timeLabel.Enabled = item.numLabel.Enabled = item.bEnable;
                    }
                }
            }
        }

        /****************************************************************************
         * Range表示ｺﾝﾄﾛｰﾙ制御
        ****************************************************************************/
        void TimeRangeControl(bool bEnable, uint ta, uint tb)
        {
            // Shows ta and tb in the two boxes and sets whether they can be edited; assigning Text
            // also raises the TextChanged handlers.
            textBoxTa.Enabled = bEnable;
            textBoxTb.Enabled = bEnable;
            textBoxTa.Text = ta.ToString();
            textBoxTb.Text = tb.ToString();
        }

        /****************************************************************************
         * Range表示ﾃﾞﾌｫﾙﾄ値設定
        ****************************************************************************/
        void TimeRangeDef(int index)
        {
            // An out-of-range index, including -1, is ignored.
            if (index < 0 || listItemSelect.Count - 1 < index)
            {
                return;
            }
            // Puts the defaults back as the edited values and shows them editable; the committed
            // values are left alone.
            listItemSelect[index].UserValueTa = listItemSelect[index].defValueTa;
            listItemSelect[index].UserValueTb = listItemSelect[index].defValueTb;
            
            TimeRangeControl(true, listItemSelect[index].defValueTa, listItemSelect[index].defValueTb);

            this.buttonUndo.Enabled = false;
            this.buttonCancel.Enabled = false;
        }
        /****************************************************************************
         * 時間範囲ﾁｪｯｸ
        ****************************************************************************/
        bool DateRangeCheck(SelectItem item, bool bEnable)
        {
            // Ta side, with V = mTtUtcOffset: a marker under 10 s after the start can only reach
            // back to the start, so its max and default are both Ts-V; e.g. V=1000, Ts=1005 gives
            // max 5 and default 5.
            if (mTtUtcOffset <= item.TsUtcOffset && item.TsUtcOffset < mTtUtcOffset + 10)
            {// V <= Ts < V+10
                item.TaRangeMin = 0;
                item.TaRangeMax = item.TsUtcOffset - mTtUtcOffset;
                item.defValueTa = item.TaRangeMax;
            }
            // Between 10 and 99 s after the start the max is the distance to the start and the
            // default is 10; e.g. V=1000, Ts=1050 gives max 50.
            if (mTtUtcOffset + 10 <= item.TsUtcOffset && item.TsUtcOffset <= mTtUtcOffset + 99)
            {// V+10 <= Ts <= V+99
                item.TaRangeMin = 0;
                item.TaRangeMax = item.TsUtcOffset - mTtUtcOffset;
                item.defValueTa = 10;
            }
            // More than 99 s in, the max is capped at 99, the most the two-character boxes can
            // hold.
            if (mTtUtcOffset + 99 < item.TsUtcOffset)   //  V + 99 < Ts
            {
                item.TaRangeMin = 0;
                item.TaRangeMax = 99;
                item.defValueTa = 10;
            }
            // A marker before the start matches none of the three cases above, so its Ta limits
            // and default keep whatever they held.
            if (item.TsUtcOffset < mTtUtcOffset)
            {
                item.TaRangeEnable = false;
            }

            // Tb side, with E = mTeUtcOffset. The (int) casts turn a bound below zero into a
            // negative number instead of a wrapped uint, and comparing uint Ts with int widens
            // both to long; e.g. E=50 gives bounds -49 and 40, so Ts 0 to 40 takes the middle
            // case.
            if (item.TsUtcOffset < (int)(mTeUtcOffset - 99))
            {//Ｔｓ〈Ｅ－９９
                item.TbRangeMin = 0;
                item.TbRangeMax = 99;
                item.defValueTb = 10;
            }
            // From 99 down to 10 s before the end the max is the distance to the end and the
            // default is 10; e.g. E=2000, Ts=1950 gives max 50.
            if ((int)(mTeUtcOffset - 99) <= item.TsUtcOffset && item.TsUtcOffset <= (int)(mTeUtcOffset - 10))
            {//Ｅ－９９＜＝Ｔｓ＜＝Ｅ－１０
                item.TbRangeMin = 0;
                item.TbRangeMax = mTeUtcOffset - item.TsUtcOffset;
                item.defValueTb = 10;
            }
            // In the last 10 s the default shrinks to the remaining distance; e.g. E=2000, Ts=1995
            // gives max and default 5. A Ts past E matches none of the three cases.
            if ((int)(mTeUtcOffset - 10) < item.TsUtcOffset && item.TsUtcOffset <= mTeUtcOffset)
            {//Ｅ－１０〈Ｔｓ〈＝Ｅ
                item.TbRangeMin = 0;
                item.TbRangeMax = mTeUtcOffset - item.TsUtcOffset;
                item.defValueTb = mTeUtcOffset - item.TsUtcOffset;
            }
            if (item.TsUtcOffset < mTtUtcOffset)
            {//Ｔｓ < Ｔ
                item.TbRangeEnable = false;
            }

            // Every call resets the edited and committed values to the new defaults, so reopening
            // a file discards earlier edits; the result is always true.
            item.LastOkValueTa = item.UserValueTa = item.defValueTa;
            item.LastOkValueTb = item.UserValueTb = item.defValueTb;
            item.bEnable = bEnable;
            return true;
        }
        private void FormMarker_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close is intercepted: it is cancelled and the form hidden so this
            // instance keeps its markers; other close reasons go ahead.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
                this.Owner.Activate();

                // The selection is cleared before the callback runs, so the form is unselected by
                // then.
                AllNoSelect();
                if (dialogEvent != null)
                {
                    dialogEvent();
                }
                // Position and hidden state go into the settings object, and FormMarker_Load reads
                // the position back.
                Settings.Default.FormMarkerPos = this.Location;
                Settings.Default.FormMarkerVisible = false;
            }
        }
        /// <summary>
        /// Write-only; the owner registers the callback fired on a user close.
        /// </summary>
        public MarkerEvent DialogEvent
        {
            set { this.dialogEvent = value; }
        }

        private void textBoxTa_Validating(object sender, CancelEventArgs e)
        {
            uint ui = 0;

            // With no selection the box is disabled and its value belongs to no item, so nothing
            // is checked.
            if (mCurrentIndex < 0)
            {
                return;
            }
            // The bound is the selected item's TaRangeMax from DateRangeCheck, e.g. 5 for a marker
            // 5 s after the file start.
            uint limitMax = listItemSelect[mCurrentIndex].TaRangeMax;
            /* 数値チェック */
            try
            {
                // Text that is not a base-10 unsigned number throws here, and the empty catch
                // sends it to the error path below.
                ui = Convert.ToUInt32(textBoxTa.Text, 10);
                if (0 <= ui && ui <= limitMax)
                {
                    listItemSelect[mCurrentIndex].UserValueTa = ui;
                    // Reformats the parsed number, e.g. "05" becomes "5".
                    textBoxTa.Text = ui.ToString("F0");
                    // 初期値 is offered only while the pair differs from the defaults, and Undo only
                    // while it differs from the last committed pair.
                    if (listItemSelect[mCurrentIndex].UserValueTa == listItemSelect[mCurrentIndex].defValueTa
                     && listItemSelect[mCurrentIndex].UserValueTb == listItemSelect[mCurrentIndex].defValueTb)
                    {
                        buttonCancel.Enabled = false;
                    }
                    else
                    {
                        buttonCancel.Enabled = true;
                    }
                    if (listItemSelect[mCurrentIndex].UserValueTa != listItemSelect[mCurrentIndex].LastOkValueTa ||
                        listItemSelect[mCurrentIndex].UserValueTb != listItemSelect[mCurrentIndex].LastOkValueTb)
                    {
                        buttonUndo.Enabled = true;
                    }
                    else
                    {
                        buttonUndo.Enabled = false;
                    }
                    return;
                }
            } catch(Exception){}

            //エラー発生時
            EditValidatingPopUpShow(limitMax);
            // Cancelling validation keeps focus in the box, and the text goes back to the last
            // accepted value; e.g. typing 7 against a max of 5 shows the popup and restores the
            // previous number.
            e.Cancel = true;
            textBoxTa.Text = listItemSelect[mCurrentIndex].UserValueTa.ToString();
        }

        /// <summary>
        /// Same checks as the Ta box, using TbRangeMax and writing UserValueTb.
        /// </summary>
        private void textBoxTb_Validating(object sender, CancelEventArgs e)
        {
            if (mCurrentIndex < 0)
            {
                return;
            }
            uint ui = 0;
            uint limitMax = listItemSelect[mCurrentIndex].TbRangeMax;
            /* 数値チェック */
            try
            {
                ui = Convert.ToUInt32(textBoxTb.Text, 10);
                if (0 <= ui && ui <= limitMax)
                {
                    listItemSelect[mCurrentIndex].UserValueTb = ui;
                    textBoxTb.Text = ui.ToString("F0");
                    if (listItemSelect[mCurrentIndex].UserValueTa == listItemSelect[mCurrentIndex].defValueTa
                     && listItemSelect[mCurrentIndex].UserValueTb == listItemSelect[mCurrentIndex].defValueTb)
                    {
                        buttonCancel.Enabled = false;
                    }
                    else
                    {
                        buttonCancel.Enabled = true;
                    }
                    if (listItemSelect[mCurrentIndex].UserValueTa != listItemSelect[mCurrentIndex].LastOkValueTa ||
                        listItemSelect[mCurrentIndex].UserValueTb != listItemSelect[mCurrentIndex].LastOkValueTb )
                    {
                        buttonUndo.Enabled = true;
                    }
                    else
                    {
                        buttonUndo.Enabled = false;
                    }
                    return;
                }
            } catch(Exception){}

            //エラー発生時
            EditValidatingPopUpShow(limitMax);
            e.Cancel = true;
            textBoxTb.Text = listItemSelect[mCurrentIndex].UserValueTb.ToString();
        }

        private void FormMarker_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible == false)
            {
            }
        }
        
        /// <summary>
        /// Modal one-button PopUp that names the allowed range 0 to max; the dialog is disposed
        /// once ShowDialog returns.
        /// </summary>
        private void EditValidatingPopUpShow( uint max )
        {
            PopUp dlg = new PopUp();
            dlg.button1.Visible = true;
            dlg.button2.Visible = false;
            dlg.Text = "値の入力";
            dlg.label_Text.TextAlign = ContentAlignment.MiddleCenter;
            dlg.label_Text.Text = string.Format("0～{0}の値を入力してください", max);
            dlg.Size = new Size(240, 120);
            dlg.button1.Text = "OK";
            // The X is half the dialog width less half of button2's width, and button1 keeps its
            // designed Y.
            dlg.button1.Location = new Point(dlg.Size.Width / 2 - dlg.button2.Size.Width / 2, dlg.button1.Location.Y);
            dlg.StartPosition = FormStartPosition.CenterParent;
            dlg.ShowDialog();
            dlg.Dispose();
            return;
        }
        /// <summary>
        /// Same popup but with a message built by the caller and the label's own alignment;
        /// buttonOk_Click uses it when a time is not found.
        /// </summary>
        private void OkValidatingPopUpShow(string msg)
        {
            PopUp dlg = new PopUp();
            dlg.button1.Visible = true;
            dlg.button2.Visible = false;
            dlg.Text = "値の入力";
            dlg.label_Text.Text = msg;
            dlg.Size = new Size(240, 120);
            dlg.button1.Text = "OK";
            dlg.button1.Location = new Point(dlg.Size.Width / 2 - dlg.button2.Size.Width / 2, dlg.button1.Location.Y);
            dlg.StartPosition = FormStartPosition.CenterParent;
            dlg.ShowDialog();
            dlg.Dispose();
            return;
        }
        
        private void buttonUndo_Click(object sender, EventArgs e)
        {
            // Acts only while a marker is selected.
            if (0 <= mCurrentIndex && mCurrentIndex <= listItemSelect.Count - 1)
            {
                // The stored values go back too, so OK and a reselection use what the boxes show.
                listItemSelect[mCurrentIndex].UserValueTa = listItemSelect[mCurrentIndex].LastOkValueTa;
                listItemSelect[mCurrentIndex].UserValueTb = listItemSelect[mCurrentIndex].LastOkValueTb;
                // Setting Text raises the TextChanged handlers, and the explicit button settings
                // below then decide the final state.
                textBoxTa.Text = listItemSelect[mCurrentIndex].LastOkValueTa.ToString("F0");
                textBoxTb.Text = listItemSelect[mCurrentIndex].LastOkValueTb.ToString("F0");

                buttonUndo.Enabled = false;
                // After Undo the committed pair is on screen, so 初期値 depends only on whether that
                // pair equals the defaults.
                if (listItemSelect[mCurrentIndex].LastOkValueTa == listItemSelect[mCurrentIndex].defValueTa &&
                    listItemSelect[mCurrentIndex].LastOkValueTb == listItemSelect[mCurrentIndex].defValueTb)
                {
                    buttonCancel.Enabled = false;
                }
                else
                {
                    buttonCancel.Enabled = true;
                }
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The designer gives this button DialogResult.Cancel, which WinForms copies to the
            // form before Click handlers run; setting None keeps a modally shown form from
            // closing.
            DialogResult = DialogResult.None;
            if (0 <= mCurrentIndex && mCurrentIndex <= listItemSelect.Count - 1)
            {
                // Restores the defaults from DateRangeCheck as the edited values while the
                // committed pair stays, so Undo remains available when they differ, e.g. committed
                // 20/10 against defaults 10/10.
                listItemSelect[mCurrentIndex].UserValueTa = listItemSelect[mCurrentIndex].defValueTa;
                listItemSelect[mCurrentIndex].UserValueTb = listItemSelect[mCurrentIndex].defValueTb;
                textBoxTa.Text = listItemSelect[mCurrentIndex].defValueTa.ToString("F0");
                textBoxTb.Text = listItemSelect[mCurrentIndex].defValueTb.ToString("F0");
                
                buttonCancel.Enabled = false;
                if (listItemSelect[mCurrentIndex].defValueTa == listItemSelect[mCurrentIndex].LastOkValueTa &&
                    listItemSelect[mCurrentIndex].defValueTb == listItemSelect[mCurrentIndex].LastOkValueTb)
                {
                    buttonUndo.Enabled = false;
                }
                else
                {
                    buttonUndo.Enabled = true;
                }
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (mCurrentIndex == -1)
            {
                return;
            }
            // Turns the marker offset and the two spans into start and end offsets, e.g. Ts=5000,
            // Ta=10, Tb=10 gives Tt=4990 and Te=5010, then asks PlayTimeFindList for their list
            // indices, -1 meaning not found.
            uint Ts = listItemSelect[mCurrentIndex].TsUtcOffset;
            uint Te;
            uint Tt;
            int iTe = -1;
            int iTt = -1;

            Tt = Ts - listItemSelect[mCurrentIndex].UserValueTa;
            // Unsigned subtraction wraps when Ta exceeds Ts; the int cast makes that negative,
            // e.g. Ts=5, Ta=10 gives -5, and the lookup is skipped so iTt stays -1.
            if (0 <= (int)Tt)
            {
                iTt = comData.PlayTimeFindList(Tt);
            }
            Te = Ts + listItemSelect[mCurrentIndex].UserValueTb;
            iTe = comData.PlayTimeFindList(Te);

            // A missing start is retried one second earlier (4989 in the example) and a missing
            // end one second earlier too (5009), allowing a one-second miss at either edge.
            if (iTt == -1)
            {
                Tt = Ts - (listItemSelect[mCurrentIndex].UserValueTa + 1);
                if (0 <= (int)Tt)
                {
                    iTt = comData.PlayTimeFindList(Tt);
                }
            }
            if (iTe == -1)
            {
                Te = Ts + (listItemSelect[mCurrentIndex].UserValueTb - 1);
                iTe = comData.PlayTimeFindList(Te);
            }
            // If either index is still missing, the times tried last are converted for display,
            // only the missing ones are listed, and nothing is committed.
            if (iTt == -1 || iTe == -1)
            {
                DateTime dtTemp = new DateTime();
                DateTime dtTemp2 = new DateTime();
                comData.UtcTimeIntConvert(ref dtTemp, Tt);
                comData.UtcTimeIntConvert(ref dtTemp2, Te);
                
                string msg = string.Format("ファイル内に該当する時刻が見つかりません。\n\n");
                if (iTt == -1)
                {
                    msg += string.Format("      開始時刻:\"{0:yyyy/MM/dd} {1:00}:{2:00}'{3:00}\"\n", dtTemp.Date, dtTemp.Hour, dtTemp.Minute, dtTemp.Second);
                }
                if(iTe == -1)
                {
                    msg += string.Format("      終了時刻:\"{0:yyyy/MM/dd} {1:00}:{2:00}'{3:00}\"\n", dtTemp2.Date, dtTemp2.Hour, dtTemp2.Minute, dtTemp2.Second);
                }
                OkValidatingPopUpShow(msg);
                return;
            }
            // When both are found the play range is set by index, ReadSettingGMapsComp is cleared,
            // and the pair becomes the committed values that Undo returns to.
            comData.SetPlayUserPos(iTt, iTe);
            comData.ReadSettingGMapsComp = false;
            listItemSelect[mCurrentIndex].LastOkValueTa = listItemSelect[mCurrentIndex].UserValueTa;
            listItemSelect[mCurrentIndex].LastOkValueTb = listItemSelect[mCurrentIndex].UserValueTb;
            this.buttonUndo.Enabled = false;
            // Focus goes back to the owner while this form stays open with the marker still
            // selected.
            this.Owner.Activate();
        }

        /// <summary>
        /// Linear search of listItemSelect by time label name; null when nothing matches.
        /// </summary>
        SelectItem FindControl( string stName )
        {
            foreach(SelectItem item in listItemSelect)
            {
                if (item.timeLabel.Name.CompareTo(stName) == 0)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Handles a click on a number button. Each call first resets the boxes to 10, disables
        /// them and the three buttons and clears mCurrentIndex, then the loop rebuilds the
        /// selection.
        /// </summary>
        void ControlSelected( object sender )
        {            
            textBoxTa.Text = null;
            textBoxTb.Text = null;
            
            int i=0;
            mCurrentIndex = -1;
            this.textBoxTa.Text = "10";
            this.textBoxTb.Text = "10";
            this.textBoxTa.Enabled = false;
            this.textBoxTb.Enabled = false;
            this.buttonUndo.Enabled = false;
            this.buttonCancel.Enabled = false;
            this.buttonOk.Enabled = false;
            // i counts list positions, so mCurrentIndex ends up equal to the clicked item's index
            // in listItemSelect.
            listItemSelect.ForEach(item =>
            {
                if (item.numLabel.Equals(sender))
                {
                    if (item.bEnable == true)
                    {
                        // Clicking the highlighted item again only unhighlights it; mCurrentIndex
                        // stays -1, so the click deselects.
                        if (item.fSelected == true)
                        {/*選択されているｺﾝﾄﾛｰﾙをﾀｯﾌﾟした」場合*/
                            item.timeLabel.ForeColor = Color.Black;
                            item.timeLabel.BackColor = Color.White;
                            item.fSelected = false;
                        }
                        else
                        {
                            item.timeLabel.ForeColor = Color.White;
                            item.timeLabel.BackColor = Color.Blue;
                            item.fSelected = true;

                            textBoxTa.Enabled = true;
                            textBoxTb.Enabled = true;
                            mCurrentIndex = i;
                            // These assignments fire the TextChanged handlers now that
                            // mCurrentIndex is set; the Cancel and Undo settings that follow
                            // decide the final state.
                            this.textBoxTa.Text = item.UserValueTa.ToString("F0");
                            this.textBoxTb.Text = item.UserValueTb.ToString("F0");
                            if (item.UserValueTa == item.defValueTa &&
                                item.UserValueTb == item.defValueTb)
                            {
                                buttonCancel.Enabled = false;
                            }
                            else
                            {
                                buttonCancel.Enabled = true;
                            }
                            if (item.UserValueTa != item.LastOkValueTa ||
                                item.UserValueTb != item.LastOkValueTb)
                            {
                                buttonUndo.Enabled = true;
                            }
                            else
                            {
                                buttonUndo.Enabled = false;
                            }
                            this.buttonOk.Enabled = true;
                        }
                    }
                }
                else
                {/*その他のｺﾝﾄﾛｰﾙの場合*/
                    // Every other enabled item is unhighlighted, so at most one item is selected
                    // at a time.
                    if (item.bEnable == true)
                    {
                        item.timeLabel.ForeColor = Color.Black;
                        item.timeLabel.BackColor = Color.White;
                        item.fSelected = false;
                    }
                }
                i++;
            });
            this.Invalidate(); 
        }
        /// <summary>
        /// Same reset as the start of ControlSelected with no new selection; used on a user close
        /// and by Init(false). Only enabled items are recoloured.
        /// </summary>
        private void AllNoSelect()
        {        
            this.listItemSelect.ForEach(item =>
            {
                if (item.bEnable == true)
                {
                    item.timeLabel.ForeColor = Color.Black;
                    item.timeLabel.BackColor = Color.White;
                    item.fSelected = false;
                }
            });
            this.textBoxTa.Text = "10";
            this.textBoxTb.Text = "10";
            this.textBoxTa.Enabled = false;
            this.textBoxTb.Enabled = false;
            
            this.buttonUndo.Enabled = false;
            this.buttonCancel.Enabled = false;
            this.buttonOk.Enabled = false;
            this.mCurrentIndex = -1;
        }
        /// <summary>
        /// ControlSelected matches the clicked control against each item's numLabel to decide what
        /// to select.
        /// </summary>
        private void ManualNo_Click(object sender, EventArgs e)
        {
            this.ControlSelected(sender);
        }
        /// <summary>
        /// Goes through the same path; ControlSelected changes the selection only when sender is
        /// one of the listed numLabel buttons.
        /// </summary>
        private void AutoNo_Click(object sender, EventArgs e)
        {
            this.ControlSelected(sender);
        }
        /// <summary>
        /// Returns the text of labelManualTimeNo{No} by name; No outside 0 to 10 gives null, and No
        /// 0 passes the check but matches no label, so it also gives null.
        /// </summary>
        public string GetLabelManualTimeNo(int No)
        {
            if (No < 0 || 10 < No)
            {
                return null;
            }
            foreach (Control c in groupBoxManualSetting.Controls)
            {
                if (c.Name == ("labelManualTimeNo" + No))
                {
                    return (c.Text);
                }
            }
            return null;
        }
        /// <summary>
        /// The saved position is applied only when its X is above -10000; otherwise the designed
        /// location stays.
        /// </summary>
        private void FormMarker_Load(object sender, EventArgs e)
        {
            dlog.WriteLine("マーカーフォームの位置決め");
            if (Settings.Default.FormMarkerPos.X > -10000)
            {
                this.Location = Settings.Default.FormMarkerPos;
            }
        }
        /// <summary>
        /// Selecting the whole text on click lets a typed digit replace the value instead of
        /// running into the two-character limit.
        /// </summary>
        private void textBox_Click(object sender, EventArgs e)
        {
            TextBox tb = (TextBox)sender;
            tb.SelectAll();
        }
        /// <summary>
        /// Tracks Undo while typing, before validation: it is on whenever either box differs from
        /// the committed value in the same F0 form, so "05" against a committed 5 counts as
        /// different until validation reformats it.
        /// </summary>
        private void textBoxTa_TextChanged(object sender, EventArgs e)
        {
            if (mCurrentIndex < 0)
            {
                return;
            }
            if (this.textBoxTa.Text != listItemSelect[mCurrentIndex].LastOkValueTa.ToString("F0") ||
                this.textBoxTb.Text != listItemSelect[mCurrentIndex].LastOkValueTb.ToString("F0") )
            {
                buttonUndo.Enabled = true;
            }
            else
            {
                buttonUndo.Enabled = false;
            }
        }

        /// <summary>
        /// Same rule as the Ta handler, so editing either box updates Undo.
        /// </summary>
        private void textBoxTb_TextChanged(object sender, EventArgs e)
        {
            if (mCurrentIndex < 0)
            {
                return;
            }
            if (this.textBoxTa.Text != listItemSelect[mCurrentIndex].LastOkValueTa.ToString("F0") ||
                this.textBoxTb.Text != listItemSelect[mCurrentIndex].LastOkValueTb.ToString("F0"))
            {
                buttonUndo.Enabled = true;
            }
            else
            {
                buttonUndo.Enabled = false;
            }
        }

        /// <summary>
        /// Disposes the designer container when disposing; the PopUp dialogs are disposed where
        /// they are shown.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the ten ManualNo buttons and their time labels in the group box, adding No10
        /// first, which sets listItemSelect's order; all ten buttons share ManualNo_Click. Both
        /// range boxes take at most two characters, so 99 is the largest value, matching
        /// DateRangeCheck's cap. AcceptButton makes Enter press OK, and CancelButton makes Esc
        /// press 初期値.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxManualSetting = new System.Windows.Forms.GroupBox();
            this.ManualNo10 = new System.Windows.Forms.Button();
            this.ManualNo9 = new System.Windows.Forms.Button();
            this.ManualNo8 = new System.Windows.Forms.Button();
            this.ManualNo7 = new System.Windows.Forms.Button();
            this.ManualNo6 = new System.Windows.Forms.Button();
            this.ManualNo5 = new System.Windows.Forms.Button();
            this.ManualNo4 = new System.Windows.Forms.Button();
            this.ManualNo3 = new System.Windows.Forms.Button();
            this.ManualNo2 = new System.Windows.Forms.Button();
            this.ManualNo1 = new System.Windows.Forms.Button();
            this.labelManualTimeNo10 = new System.Windows.Forms.Label();
            this.labelManualTimeNo9 = new System.Windows.Forms.Label();
            this.labelManualTimeNo8 = new System.Windows.Forms.Label();
            this.labelManualTimeNo7 = new System.Windows.Forms.Label();
            this.labelManualTimeNo6 = new System.Windows.Forms.Label();
            this.labelManualTimeNo5 = new System.Windows.Forms.Label();
            this.labelManualTimeNo4 = new System.Windows.Forms.Label();
            this.labelManualTimeNo3 = new System.Windows.Forms.Label();
            this.labelManualTimeNo2 = new System.Windows.Forms.Label();
            this.labelManualTimeNo1 = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonUndo = new System.Windows.Forms.Button();
            this.label32 = new System.Windows.Forms.Label();
            this.textBoxTa = new CustomTextBox();
            this.label33 = new System.Windows.Forms.Label();
            this.textBoxTb = new CustomTextBox();
            this.label34 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBoxManualSetting.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxManualSetting
            // 
            this.groupBoxManualSetting.Controls.Add(this.ManualNo10);
            this.groupBoxManualSetting.Controls.Add(this.ManualNo9);
            this.groupBoxManualSetting.Controls.Add(this.ManualNo8);
            this.groupBoxManualSetting.Controls.Add(this.ManualNo7);
            this.groupBoxManualSetting.Controls.Add(this.ManualNo6);
            this.groupBoxManualSetting.Controls.Add(this.ManualNo5);
            this.groupBoxManualSetting.Controls.Add(this.ManualNo4);
            this.groupBoxManualSetting.Controls.Add(this.ManualNo3);
            this.groupBoxManualSetting.Controls.Add(this.ManualNo2);
            this.groupBoxManualSetting.Controls.Add(this.ManualNo1);
            this.groupBoxManualSetting.Controls.Add(this.labelManualTimeNo10);
            this.groupBoxManualSetting.Controls.Add(this.labelManualTimeNo9);
            this.groupBoxManualSetting.Controls.Add(this.labelManualTimeNo8);
            this.groupBoxManualSetting.Controls.Add(this.labelManualTimeNo7);
            this.groupBoxManualSetting.Controls.Add(this.labelManualTimeNo6);
            this.groupBoxManualSetting.Controls.Add(this.labelManualTimeNo5);
            this.groupBoxManualSetting.Controls.Add(this.labelManualTimeNo4);
            this.groupBoxManualSetting.Controls.Add(this.labelManualTimeNo3);
            this.groupBoxManualSetting.Controls.Add(this.labelManualTimeNo2);
            this.groupBoxManualSetting.Controls.Add(this.labelManualTimeNo1);
            this.groupBoxManualSetting.Location = new System.Drawing.Point(5, 31);
            this.groupBoxManualSetting.Name = "groupBoxManualSetting";
            this.groupBoxManualSetting.Size = new System.Drawing.Size(231, 323);
            this.groupBoxManualSetting.TabIndex = 3;
            this.groupBoxManualSetting.TabStop = false;
            this.groupBoxManualSetting.Text = "手動設定";
            // 
            // ManualNo10
            // 
            this.ManualNo10.Location = new System.Drawing.Point(11, 290);
            this.ManualNo10.Name = "ManualNo10";
            this.ManualNo10.Size = new System.Drawing.Size(45, 20);
            this.ManualNo10.TabIndex = 9;
            this.ManualNo10.Text = "No.10";
            this.ManualNo10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ManualNo10.UseVisualStyleBackColor = true;
            this.ManualNo10.Click += new System.EventHandler(this.ManualNo_Click);
            // 
            // ManualNo9
            // 
            this.ManualNo9.Location = new System.Drawing.Point(11, 259);
            this.ManualNo9.Name = "ManualNo9";
            this.ManualNo9.Size = new System.Drawing.Size(45, 20);
            this.ManualNo9.TabIndex = 8;
            this.ManualNo9.Text = "No.9";
            this.ManualNo9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ManualNo9.UseVisualStyleBackColor = true;
            this.ManualNo9.Click += new System.EventHandler(this.ManualNo_Click);
            // 
            // ManualNo8
            // 
            this.ManualNo8.Location = new System.Drawing.Point(11, 230);
            this.ManualNo8.Name = "ManualNo8";
            this.ManualNo8.Size = new System.Drawing.Size(45, 20);
            this.ManualNo8.TabIndex = 7;
            this.ManualNo8.Text = "No.8";
            this.ManualNo8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ManualNo8.UseVisualStyleBackColor = true;
            this.ManualNo8.Click += new System.EventHandler(this.ManualNo_Click);
            // 
            // ManualNo7
            // 
            this.ManualNo7.Location = new System.Drawing.Point(11, 200);
            this.ManualNo7.Name = "ManualNo7";
            this.ManualNo7.Size = new System.Drawing.Size(45, 20);
            this.ManualNo7.TabIndex = 6;
            this.ManualNo7.Text = "No.7";
            this.ManualNo7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ManualNo7.UseVisualStyleBackColor = true;
            this.ManualNo7.Click += new System.EventHandler(this.ManualNo_Click);
            // 
            // ManualNo6
            // 
            this.ManualNo6.Location = new System.Drawing.Point(11, 169);
            this.ManualNo6.Name = "ManualNo6";
            this.ManualNo6.Size = new System.Drawing.Size(45, 20);
            this.ManualNo6.TabIndex = 5;
            this.ManualNo6.Text = "No.6";
            this.ManualNo6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ManualNo6.UseVisualStyleBackColor = true;
            this.ManualNo6.Click += new System.EventHandler(this.ManualNo_Click);
            // 
            // ManualNo5
            // 
            this.ManualNo5.Location = new System.Drawing.Point(11, 139);
            this.ManualNo5.Name = "ManualNo5";
            this.ManualNo5.Size = new System.Drawing.Size(45, 20);
            this.ManualNo5.TabIndex = 4;
            this.ManualNo5.Text = "No.5";
            this.ManualNo5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ManualNo5.UseVisualStyleBackColor = true;
            this.ManualNo5.Click += new System.EventHandler(this.ManualNo_Click);
            // 
            // ManualNo4
            // 
            this.ManualNo4.Location = new System.Drawing.Point(11, 110);
            this.ManualNo4.Name = "ManualNo4";
            this.ManualNo4.Size = new System.Drawing.Size(45, 20);
            this.ManualNo4.TabIndex = 3;
            this.ManualNo4.Text = "No.4";
            this.ManualNo4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ManualNo4.UseVisualStyleBackColor = true;
            this.ManualNo4.Click += new System.EventHandler(this.ManualNo_Click);
            // 
            // ManualNo3
            // 
            this.ManualNo3.Location = new System.Drawing.Point(11, 79);
            this.ManualNo3.Name = "ManualNo3";
            this.ManualNo3.Size = new System.Drawing.Size(45, 20);
            this.ManualNo3.TabIndex = 2;
            this.ManualNo3.Text = "No.3";
            this.ManualNo3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ManualNo3.UseVisualStyleBackColor = true;
            this.ManualNo3.Click += new System.EventHandler(this.ManualNo_Click);
            // 
            // ManualNo2
            // 
            this.ManualNo2.Location = new System.Drawing.Point(11, 49);
            this.ManualNo2.Name = "ManualNo2";
            this.ManualNo2.Size = new System.Drawing.Size(45, 20);
            this.ManualNo2.TabIndex = 1;
            this.ManualNo2.Text = "No.2";
            this.ManualNo2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ManualNo2.UseVisualStyleBackColor = true;
            this.ManualNo2.Click += new System.EventHandler(this.ManualNo_Click);
            // 
            // ManualNo1
            // 
            this.ManualNo1.Location = new System.Drawing.Point(11, 19);
            this.ManualNo1.Name = "ManualNo1";
            this.ManualNo1.Size = new System.Drawing.Size(45, 20);
            this.ManualNo1.TabIndex = 0;
            this.ManualNo1.Text = "No.1";
            this.ManualNo1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ManualNo1.UseVisualStyleBackColor = true;
            this.ManualNo1.Click += new System.EventHandler(this.ManualNo_Click);
            // 
            // labelManualTimeNo10
            // 
            this.labelManualTimeNo10.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelManualTimeNo10.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelManualTimeNo10.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelManualTimeNo10.Location = new System.Drawing.Point(62, 289);
            this.labelManualTimeNo10.Name = "labelManualTimeNo10";
            this.labelManualTimeNo10.Size = new System.Drawing.Size(157, 20);
            this.labelManualTimeNo10.TabIndex = 0;
            this.labelManualTimeNo10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelManualTimeNo9
            // 
            this.labelManualTimeNo9.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelManualTimeNo9.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelManualTimeNo9.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelManualTimeNo9.Location = new System.Drawing.Point(62, 259);
            this.labelManualTimeNo9.Name = "labelManualTimeNo9";
            this.labelManualTimeNo9.Size = new System.Drawing.Size(157, 20);
            this.labelManualTimeNo9.TabIndex = 0;
            this.labelManualTimeNo9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelManualTimeNo8
            // 
            this.labelManualTimeNo8.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelManualTimeNo8.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelManualTimeNo8.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelManualTimeNo8.Location = new System.Drawing.Point(62, 229);
            this.labelManualTimeNo8.Name = "labelManualTimeNo8";
            this.labelManualTimeNo8.Size = new System.Drawing.Size(157, 20);
            this.labelManualTimeNo8.TabIndex = 0;
            this.labelManualTimeNo8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelManualTimeNo7
            // 
            this.labelManualTimeNo7.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelManualTimeNo7.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelManualTimeNo7.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelManualTimeNo7.Location = new System.Drawing.Point(62, 199);
            this.labelManualTimeNo7.Name = "labelManualTimeNo7";
            this.labelManualTimeNo7.Size = new System.Drawing.Size(157, 20);
            this.labelManualTimeNo7.TabIndex = 0;
            this.labelManualTimeNo7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelManualTimeNo6
            // 
            this.labelManualTimeNo6.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelManualTimeNo6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelManualTimeNo6.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelManualTimeNo6.Location = new System.Drawing.Point(62, 169);
            this.labelManualTimeNo6.Name = "labelManualTimeNo6";
            this.labelManualTimeNo6.Size = new System.Drawing.Size(157, 20);
            this.labelManualTimeNo6.TabIndex = 0;
            this.labelManualTimeNo6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelManualTimeNo5
            // 
            this.labelManualTimeNo5.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelManualTimeNo5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelManualTimeNo5.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelManualTimeNo5.Location = new System.Drawing.Point(62, 139);
            this.labelManualTimeNo5.Name = "labelManualTimeNo5";
            this.labelManualTimeNo5.Size = new System.Drawing.Size(157, 20);
            this.labelManualTimeNo5.TabIndex = 0;
            this.labelManualTimeNo5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelManualTimeNo4
            // 
            this.labelManualTimeNo4.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelManualTimeNo4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelManualTimeNo4.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelManualTimeNo4.Location = new System.Drawing.Point(62, 109);
            this.labelManualTimeNo4.Name = "labelManualTimeNo4";
            this.labelManualTimeNo4.Size = new System.Drawing.Size(157, 20);
            this.labelManualTimeNo4.TabIndex = 0;
            this.labelManualTimeNo4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelManualTimeNo3
            // 
            this.labelManualTimeNo3.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelManualTimeNo3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelManualTimeNo3.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelManualTimeNo3.Location = new System.Drawing.Point(62, 79);
            this.labelManualTimeNo3.Name = "labelManualTimeNo3";
            this.labelManualTimeNo3.Size = new System.Drawing.Size(157, 20);
            this.labelManualTimeNo3.TabIndex = 0;
            this.labelManualTimeNo3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelManualTimeNo2
            // 
            this.labelManualTimeNo2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelManualTimeNo2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelManualTimeNo2.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelManualTimeNo2.Location = new System.Drawing.Point(62, 49);
            this.labelManualTimeNo2.Name = "labelManualTimeNo2";
            this.labelManualTimeNo2.Size = new System.Drawing.Size(157, 20);
            this.labelManualTimeNo2.TabIndex = 0;
            this.labelManualTimeNo2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelManualTimeNo1
            // 
            this.labelManualTimeNo1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelManualTimeNo1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelManualTimeNo1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelManualTimeNo1.Location = new System.Drawing.Point(62, 19);
            this.labelManualTimeNo1.Name = "labelManualTimeNo1";
            this.labelManualTimeNo1.Size = new System.Drawing.Size(157, 20);
            this.labelManualTimeNo1.TabIndex = 0;
            this.labelManualTimeNo1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(6, 2);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "初期値";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.Enabled = false;
            this.buttonOk.Location = new System.Drawing.Point(168, 2);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonUndo
            // 
            this.buttonUndo.Location = new System.Drawing.Point(87, 2);
            this.buttonUndo.Name = "buttonUndo";
            this.buttonUndo.Size = new System.Drawing.Size(75, 23);
            this.buttonUndo.TabIndex = 1;
            this.buttonUndo.Text = "やり直し";
            this.buttonUndo.UseVisualStyleBackColor = true;
            this.buttonUndo.Click += new System.EventHandler(this.buttonUndo_Click);
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(59, 379);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(17, 12);
            this.label32.TabIndex = 0;
            this.label32.Text = "前";
            this.label32.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textBoxTa
            // 
            this.textBoxTa.Enabled = false;
            this.textBoxTa.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.textBoxTa.Location = new System.Drawing.Point(82, 376);
            this.textBoxTa.MaxLength = 2;
            this.textBoxTa.Name = "textBoxTa";
            this.textBoxTa.PermitChars = CustomTextBox.CharacterType.Disit;
            this.textBoxTa.Size = new System.Drawing.Size(19, 19);
            this.textBoxTa.TabIndex = 5;
            this.textBoxTa.Text = "10";
            this.textBoxTa.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxTa.TextChanged += new System.EventHandler(this.textBoxTa_TextChanged);
            this.textBoxTa.Click += new System.EventHandler(this.textBox_Click);
            this.textBoxTa.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxTa_Validating);
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(101, 379);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(53, 12);
            this.label33.TabIndex = 7;
            this.label33.Text = "秒 ～ 後";
            // 
            // textBoxTb
            // 
            this.textBoxTb.Enabled = false;
            this.textBoxTb.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.textBoxTb.Location = new System.Drawing.Point(154, 376);
            this.textBoxTb.MaxLength = 2;
            this.textBoxTb.Name = "textBoxTb";
            this.textBoxTb.PermitChars = CustomTextBox.CharacterType.Disit;
            this.textBoxTb.Size = new System.Drawing.Size(19, 19);
            this.textBoxTb.TabIndex = 6;
            this.textBoxTb.Text = "10";
            this.textBoxTb.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxTb.TextChanged += new System.EventHandler(this.textBoxTb_TextChanged);
            this.textBoxTb.Click += new System.EventHandler(this.textBox_Click);
            this.textBoxTb.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxTb_Validating);
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(173, 379);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(17, 12);
            this.label34.TabIndex = 7;
            this.label34.Text = "秒";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(44, 360);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(167, 12);
            this.label1.TabIndex = 8;
            this.label1.Text = "再生範囲(選択時間を中心に）";
            // 
            // FormMarker0385
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(249, 397);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxTb);
            this.Controls.Add(this.label34);
            this.Controls.Add(this.label33);
            this.Controls.Add(this.textBoxTa);
            this.Controls.Add(this.label32);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonUndo);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.groupBoxManualSetting);
            this.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMarker0385";
            this.ShowInTaskbar = false;
            this.Text = "マークポイント";
            this.Load += new System.EventHandler(this.FormMarker_Load);
            this.VisibleChanged += new System.EventHandler(this.FormMarker_VisibleChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMarker_FormClosing);
            this.groupBoxManualSetting.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Designer container disposed in Dispose; InitializeComponent adds nothing to it, so it
        /// stays null here.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBoxManualSetting;
        private System.Windows.Forms.Label labelManualTimeNo10;
        private System.Windows.Forms.Label labelManualTimeNo9;
        private System.Windows.Forms.Label labelManualTimeNo8;
        private System.Windows.Forms.Label labelManualTimeNo7;
        private System.Windows.Forms.Label labelManualTimeNo6;
        private System.Windows.Forms.Label labelManualTimeNo5;
        private System.Windows.Forms.Label labelManualTimeNo4;
        private System.Windows.Forms.Label labelManualTimeNo3;
        private System.Windows.Forms.Label labelManualTimeNo2;
        private System.Windows.Forms.Label labelManualTimeNo1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonUndo;
        private System.Windows.Forms.Label label32;
        /// <summary>
        /// CustomTextBox with PermitChars set to Disit in InitializeComponent; textBoxTb below is
        /// set up the same way.
        /// </summary>
        private CustomTextBox textBoxTa;
        private System.Windows.Forms.Label label33;
        private CustomTextBox textBoxTb;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.Button ManualNo1;
        private System.Windows.Forms.Button ManualNo2;
        private System.Windows.Forms.Button ManualNo10;
        private System.Windows.Forms.Button ManualNo9;
        private System.Windows.Forms.Button ManualNo8;
        private System.Windows.Forms.Button ManualNo7;
        private System.Windows.Forms.Button ManualNo6;
        private System.Windows.Forms.Button ManualNo5;
        private System.Windows.Forms.Button ManualNo4;
        private System.Windows.Forms.Button ManualNo3;
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// Per-marker state: the button and label pair, the Ta/Tb limits and defaults from
        /// DateRangeCheck, the values being edited and the pair last committed by OK.
        /// </summary>
        class SelectItem
        {
            public System.Windows.Forms.Control  numLabel;     // ﾏｰｶｰの表示番号
            public System.Windows.Forms.Control  timeLabel;    // ﾏｰｶｰの時刻表示ｺﾝﾄﾛｰﾙ
            public bool fSelected;                             // true：選択ｺﾝﾄﾛｰﾙ　false：選択解除
            /// <summary>
            /// Copied from the marker data's enable flag; disabled items cannot be selected and are
            /// not recoloured.
            /// </summary>
            public bool bEnable;
            /// <summary>
            /// DateRangeCheck clears this and TbRangeEnable when the marker lies before the file
            /// start.
            /// </summary>
            public bool TaRangeEnable;
            public uint TaRangeMin;
            /// <summary>
            /// Inclusive upper bound checked by the Ta box's validation, from 0 to 99.
            /// </summary>
            public uint TaRangeMax;
            public bool TbRangeEnable;
            public uint TbRangeMin;
            public uint TbRangeMax;
            /// <summary>
            /// Defaults from DateRangeCheck, restored by the 初期値 button.
            /// </summary>
            public uint defValueTa;
            public uint defValueTb;
            /// <summary>
            /// Values accepted by validation and used by OK to build the play range.
            /// </summary>
            public uint UserValueTa;
            public uint UserValueTb;
            /// <summary>
            /// Pair last committed by OK, or the defaults right after DateRangeCheck; Undo restores
            /// it.
            /// </summary>
            public uint LastOkValueTa;
            public uint LastOkValueTb;
            /// <summary>
            /// Marker time from autoTick or manuTick, in the same units as the file's start and end
            /// offsets and the play-list lookup.
            /// </summary>
            public uint TsUtcOffset;
        };
    }
}
