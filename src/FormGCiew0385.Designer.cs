namespace DriveRecorderViewer {
	public partial class FormGCiew0385 : System.Windows.Forms.Form {
		System.ComponentModel.IContainer components = null;
		System.Windows.Forms.Button buttonSearchReverse;
		System.Windows.Forms.Button buttonSearchForword;
		System.Windows.Forms.Button buttonUndo;
		System.Windows.Forms.GroupBox groupBoxGraph;
		System.Windows.Forms.GroupBox groupBox1;
		System.Windows.Forms.Button buttonUpperLower;
		System.Windows.Forms.Label label4;
		CustomTextBox textBox4;
		System.Windows.Forms.PictureBox pictureBoxGraph;
		System.Windows.Forms.Label labelDOWN;
		System.Windows.Forms.Label labelUP;
		
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.buttonSearchReverse = new System.Windows.Forms.Button();
			this.buttonSearchForword = new System.Windows.Forms.Button();
			this.buttonUndo = new System.Windows.Forms.Button();
			this.groupBoxGraph = new System.Windows.Forms.GroupBox();
			this.pictureBoxGraph = new System.Windows.Forms.PictureBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.textBox4 = new CustomTextBox();
			this.labelDOWN = new System.Windows.Forms.Label();
			this.buttonUpperLower = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.labelUP = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.groupBoxGraph.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxGraph)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonSearchReverse
			// 
			this.buttonSearchReverse.Location = new System.Drawing.Point(265, 15);
			this.buttonSearchReverse.Name = "buttonSearchReverse";
			this.buttonSearchReverse.Size = new System.Drawing.Size(75, 23);
			this.buttonSearchReverse.TabIndex = 1;
			this.buttonSearchReverse.Text = "＜ 検索(&B)";
			this.buttonSearchReverse.UseVisualStyleBackColor = true;
			this.buttonSearchReverse.Click += new System.EventHandler(this.buttonSearchReverse_Click);
			// 
			// buttonSearchForword
			// 
			this.buttonSearchForword.Location = new System.Drawing.Point(346, 15);
			this.buttonSearchForword.Name = "buttonSearchForword";
			this.buttonSearchForword.Size = new System.Drawing.Size(75, 23);
			this.buttonSearchForword.TabIndex = 2;
			this.buttonSearchForword.Text = "検索(&F) ＞";
			this.buttonSearchForword.UseVisualStyleBackColor = true;
			this.buttonSearchForword.Click += new System.EventHandler(this.buttonSearchForword_Click);
			// 
			// buttonUndo
			// 
			this.buttonUndo.Location = new System.Drawing.Point(438, 15);
			this.buttonUndo.Name = "buttonUndo";
			this.buttonUndo.Size = new System.Drawing.Size(75, 23);
			this.buttonUndo.TabIndex = 3;
			this.buttonUndo.Text = "やり直し(&R)";
			this.buttonUndo.UseVisualStyleBackColor = true;
			this.buttonUndo.Click += new System.EventHandler(this.buttonUndo_Click);
			// 
			// groupBoxGraph
			// 
			this.groupBoxGraph.Controls.Add(this.pictureBoxGraph);
			this.groupBoxGraph.Location = new System.Drawing.Point(12, 52);
			this.groupBoxGraph.Name = "groupBoxGraph";
			this.groupBoxGraph.Size = new System.Drawing.Size(501, 328);
			this.groupBoxGraph.TabIndex = 5;
			this.groupBoxGraph.TabStop = false;
			// 
			// pictureBoxGraph
			// 
			this.pictureBoxGraph.BackColor = System.Drawing.SystemColors.ControlText;
			this.pictureBoxGraph.Location = new System.Drawing.Point(7, 18);
			this.pictureBoxGraph.Name = "pictureBoxGraph";
			this.pictureBoxGraph.Size = new System.Drawing.Size(480, 300);
			this.pictureBoxGraph.TabIndex = 1;
			this.pictureBoxGraph.TabStop = false;
			this.pictureBoxGraph.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxGraph_Paint);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.textBox4);
			this.groupBox1.Controls.Add(this.labelDOWN);
			this.groupBox1.Controls.Add(this.buttonUpperLower);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.labelUP);
			this.groupBox1.Location = new System.Drawing.Point(12, 1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(211, 50);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			// 
			// textBox4
			// 
			this.textBox4.Location = new System.Drawing.Point(58, 17);
			this.textBox4.MaxLength = 3;
			this.textBox4.Name = "textBox4";
			this.textBox4.PermitChars = DriveRecorderViewer.CustomTextBox.CharacterType.Disit;
			this.textBox4.Size = new System.Drawing.Size(36, 19);
			this.textBox4.TabIndex = 1;
			this.textBox4.Text = "0";
			this.textBox4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.textBox4.Click += new System.EventHandler(this.textBox4_Click);
			this.textBox4.Validating += new System.ComponentModel.CancelEventHandler(this.textBox4_Validating);
			// 
			// labelDOWN
			// 
			this.labelDOWN.ForeColor = System.Drawing.SystemColors.ControlText;
			this.labelDOWN.Location = new System.Drawing.Point(180, 28);
			this.labelDOWN.Name = "labelDOWN";
			this.labelDOWN.Size = new System.Drawing.Size(20, 20);
			this.labelDOWN.TabIndex = 4;
			this.labelDOWN.Text = "▽";
			this.labelDOWN.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// buttonUpperLower
			// 
			this.buttonUpperLower.Location = new System.Drawing.Point(126, 15);
			this.buttonUpperLower.Name = "buttonUpperLower";
			this.buttonUpperLower.Size = new System.Drawing.Size(49, 23);
			this.buttonUpperLower.TabIndex = 3;
			this.buttonUpperLower.Text = "以上";
			this.buttonUpperLower.UseVisualStyleBackColor = true;
			this.buttonUpperLower.Click += new System.EventHandler(this.buttonUpperLower_Click);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(94, 21);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(29, 12);
			this.label4.TabIndex = 2;
			this.label4.Text = "㎞/h";
			// 
			// labelUP
			// 
			this.labelUP.ForeColor = System.Drawing.SystemColors.ControlText;
			this.labelUP.Location = new System.Drawing.Point(180, 7);
			this.labelUP.Name = "labelUP";
			this.labelUP.Size = new System.Drawing.Size(20, 20);
			this.labelUP.TabIndex = 4;
			this.labelUP.Text = "▲";
			this.labelUP.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(22, 21);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(29, 12);
			this.label1.TabIndex = 5;
			this.label1.Text = "速度";
			// 
			// FormGCiew0385
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(525, 390);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBoxGraph);
			this.Controls.Add(this.buttonUndo);
			this.Controls.Add(this.buttonSearchForword);
			this.Controls.Add(this.buttonSearchReverse);
			this.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormGCiew0385";
			this.ShowInTaskbar = false;
			this.Text = "グラフ表示";
			this.Load += new System.EventHandler(this.FormGCiew_Load);
			this.VisibleChanged += new System.EventHandler(this.FormGCiew_VisibleChanged);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormGCiew_FormClosing);
			this.groupBoxGraph.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxGraph)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label label1;
	}
}
