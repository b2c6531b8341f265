/*
 * Password prompt that accepts only when the typed text matches a stored byte array, where each
 * byte XORed with 0xba gives one character. The stored password ends at its first zero byte or at
 * the array's end. The form stays on top, reactivates itself whenever it loses focus, and limits
 * typing to printable ASCII.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DriveRecorderViewer.Forms
{
    public class FormPasswordComp : Form
    {
        private byte[] passWord;
        private IContainer components;
        private Button buttonOk;
        private Button buttonCancel;
        private MaskedTextBox maskedTextBoxPassword;
        private Label label1;

        public FormPasswordComp(byte[] pass)
        {
            passWord = pass;
            InitializeComponent();
        }

        private void FormPasswordComp_Deactivate(object sender, EventArgs e)
        {
            this.Activate();
        }

        /// <summary>
        /// Compares lengths first, then character by character, so an array starting with zero or
        /// an empty array matches only an empty box. On a match the box is cleared and the dialog
        /// closes with OK; otherwise a mismatch message is shown and focus returns to the box.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            int length, comlenth;
            bool bErr = false;
            for (length = 0; length < passWord.Length; length++)
            {
                if (passWord[length] == 0x00)
                    break;
            }
            comlenth = length;
            if (comlenth != maskedTextBoxPassword.Text.Length)
                bErr = true;

            if (!bErr)
            {
                for (int count = 0; count < comlenth; count++)
                {
                    if (((passWord[count] ^ 0xba)) != maskedTextBoxPassword.Text[count])
                    {
                        bErr = true;
                        break;
                    }
                }
            }
            if (!bErr)
            {
                maskedTextBoxPassword.Text = "";
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                MessageBox.Show("パスワードが一致しません");
                maskedTextBoxPassword.Focus();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            maskedTextBoxPassword.Text = "";
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Once 20 characters are present, every key is marked handled. Below that, control
        /// characters other than backspace (0x08) and anything above 0x7E are rejected.
        /// </summary>
        private void maskedTextBoxPassword_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (maskedTextBoxPassword.Text.Length >= 20)
                e.Handled = true;

            if (e.KeyChar < 0x20 || e.KeyChar > 0x7e)
                if (e.KeyChar != 0x08)
                    e.Handled = true;
        }

        /// <summary>
        /// Text made only of spaces is cleared when focus leaves the box; any other character keeps
        /// the text as typed.
        /// </summary>
        private void maskedTextBoxPassword_Leave(object sender, EventArgs e)
        {
            if (maskedTextBoxPassword.Text.Length == 0)
                return;
            else
            {
                for (int i = 0; i < maskedTextBoxPassword.Text.Length; i++)
                {
                    if (maskedTextBoxPassword.Text[i] != ' ')
                        return;
                }
                maskedTextBoxPassword.Text = "";
            }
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
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.maskedTextBoxPassword = new MaskedTextBox();
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new Point(197, 38);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 9;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(104, 38);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // maskedTextBoxPassword
            // 
            this.maskedTextBoxPassword.AsciiOnly = true;
            this.maskedTextBoxPassword.Location = new Point(104, 6);
            this.maskedTextBoxPassword.Name = "maskedTextBoxPassword";
            this.maskedTextBoxPassword.PasswordChar = '*';
            this.maskedTextBoxPassword.Size = new Size(168, 19);
            this.maskedTextBoxPassword.TabIndex = 7;
            this.maskedTextBoxPassword.UseSystemPasswordChar = true;
            this.maskedTextBoxPassword.Leave += new EventHandler(this.maskedTextBoxPassword_Leave);
            this.maskedTextBoxPassword.KeyPress += new KeyPressEventHandler(this.maskedTextBoxPassword_KeyPress);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(21, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(65, 12);
            this.label1.TabIndex = 6;
            this.label1.Text = "パスワード";
            // 
            // FormPasswordComp
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(292, 70);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.maskedTextBoxPassword);
            this.Controls.Add(this.label1);
            this.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormPasswordComp";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "パスワード入力";
            this.TopMost = true;
            this.Deactivate += new EventHandler(this.FormPasswordComp_Deactivate);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
