/*
 * A fixed-size OK/Cancel dialog with a public label. When the caller sets TimerOn before showing
 * it, the Load handler starts a 1.5-second timer, and the first tick stops that timer and closes
 * the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DriveRecorderViewer.Forms
{
    /// <summary>
    /// 確認・警告メッセージ。TimerOn のときは少し表示してから自動で閉じる。
    /// </summary>
    public class FormRecConfAtten : Form
    {
        private IContainer components;
        private Timer timerClose;
        public Label label1;
        public Button buttonOk;
        public Button buttonCancel;

        /// <summary>
        /// true のとき、表示から一定時間後に自動で閉じる
        /// </summary>
        public bool TimerOn;

        public FormRecConfAtten()
        {
            InitializeComponent();
        }

        /// <summary>
        /// TimerOn is read only here on Load, so setting it after the form is shown has no effect.
        /// </summary>
        private void FormRecConfAtten_Load(object sender, EventArgs e)
        {
            if (TimerOn)
            {
                timerClose.Start();
            }
        }

        private void timerClose_Tick(object sender, EventArgs e)
        {
            // The timer is stopped before Close so it cannot tick again if the form outlives its
            // closing.
            timerClose.Stop();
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
            this.components = new Container();
            this.timerClose = new Timer(this.components);
            this.label1 = new Label();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // timerClose
            // 
            this.timerClose.Interval = 1500;
            this.timerClose.Tick += new EventHandler(this.timerClose_Tick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0, 12);
            this.label1.TabIndex = 0;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(36, 58);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(123, 58);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FormRecConfAtten
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(234, 93);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormRecConfAtten";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.FormRecConfAtten_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
