/*
 * A fixed OK/Cancel message dialog centred on its parent. Callers set the public label and buttons
 * directly, and Enter and Escape choose OK and Cancel through AcceptButton and CancelButton.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DriveRecorderViewer.Forms
{
    /// <summary>
    /// メッセージ表示用のポップアップ。呼び出し側が文言とボタンの表示を設定する。
    /// </summary>
    public class PopUp : Form
    {
        private IContainer components;
        public Label label_Text;
        public Button button1;
        public Button button2;

        public PopUp()
        {
            InitializeComponent();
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
            this.label_Text = new Label();
            this.button1 = new Button();
            this.button2 = new Button();
            this.SuspendLayout();
            // 
            // label_Text
            // 
            this.label_Text.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.label_Text.Location = new Point(12, 9);
            this.label_Text.Name = "label_Text";
            this.label_Text.Size = new Size(210, 42);
            this.label_Text.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Anchor = AnchorStyles.Bottom;
            this.button1.DialogResult = DialogResult.OK;
            this.button1.Location = new Point(36, 58);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            this.button2.Anchor = AnchorStyles.Bottom;
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.Location = new Point(123, 58);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "キャンセル";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // PopUp
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(234, 93);
            this.Controls.Add(this.label_Text);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PopUp";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
