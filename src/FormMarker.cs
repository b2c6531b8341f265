/*
 * Shows up to ten manual and ten impact mark points from comData.mMarkData, lets the user pick
 * one, and sets how many seconds before and after it to play. The constructor pairs each numbered
 * button with its time label in one SelectItem list. Init(true) reads the file's playable start
 * and end offsets, then MakerFileOpen fills the items and DateRangeCheck works out each item's
 * allowed seconds and defaults. A button click goes through ControlSelected, which sets
 * mCurrentIndex, and the validation, undo, reset and OK handlers all act on that index. OK turns
 * the chosen seconds into play positions through comData; a user close only hides the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace DriveRecorderViewer
{
	/// <summary>
	/// マーカー再生選択フォーム
	/// </summary>
	public class FormMarker : Form
	{
		/// <summary>
		/// State for one mark point. Ta is the seconds played before the mark and Tb the seconds
		/// after it. defValue is what DateRangeCheck computes, UserValue is the value currently
		/// accepted from the boxes, and LastOkValue is the value last applied by OK.
		/// </summary>
		private class SelectItem
		{
			public Control				numLabel;		//No.XX ラベル
			public Control				timeLabel;		//時刻表示ラベル
			public bool					fSelected;		//選択状態表示フラグ
			/// <summary>
			/// Set by DateRangeCheck from the mark's enable flag. Only items with this set can be
			/// selected or recoloured, and MakerFileOpen enables the item's two controls from it.
			/// </summary>
			public bool					bEnable;		//使用可否状態
			public bool					TaRangeEnable;	//再生範囲外判断
			public uint					TaRangeMin;		//開始位置時間最小
			public uint					TaRangeMax;		//開始位置時間最大
			public bool					TbRangeEnable;	//再生範囲外判断
			public uint					TbRangeMin;		//終了位置時間最小
			public uint					TbRangeMax;		//終了位置時間最大
			public uint					defValueTa;		//ユーザー未入力時の既定値
			public uint					defValueTb;		//ユーザー未入力時の既定値
			public uint					UserValueTa;	//ユーザ入力値
			public uint					UserValueTb;	//ユーザ入力値
			public uint					LastOkValueTa;	//最終有効値
			public uint					LastOkValueTb;	//最終有効値
			public uint					TsUtcOffset;	//マークポイント本体値（ファイル最初の日時からのUTCオフセット）
		};

		#region VisualStudio 自動生成コード

		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;
		private GroupBox groupBoxManualSetting;
		private Label label3;
		private Button ManualNo10;
		private Button ManualNo9;
		private Button ManualNo8;
		private Button ManualNo7;
		private Button ManualNo6;
		private Button ManualNo5;
		private Button ManualNo4;
		private Button ManualNo3;
		private Button ManualNo2;
		private Button ManualNo1;
		private Label labelManualTimeNo10;
		private Label labelManualTimeNo9;
		private Label labelManualTimeNo8;
		private Label labelManualTimeNo7;
		private Label labelManualTimeNo6;
		private Label labelManualTimeNo5;
		private Label labelManualTimeNo4;
		private Label labelManualTimeNo3;
		private Label labelManualTimeNo2;
		private Label labelManualTimeNo1;
		private GroupBox groupBoxAutoSetting;
		private Label labelAutoTimeNo10;
		private Label labelAutoTimeNo6;
		private Label labelAutoTimeNo9;
		private Label labelAutoTimeNo1;
		private Label labelAutoTimeNo8;
		private Label labelAutoTimeNo2;
		private Label labelAutoTimeNo7;
		private Label labelAutoTimeNo3;
		private Label labelAutoTimeNo4;
		private Label labelAutoTimeNo5;
		private Button buttonCancel;
		private Button buttonOk;
		private Button AutoNo4;
		private Button AutoNo3;
		private Button AutoNo2;
		private Button AutoNo1;
		private Button AutoNo10;
		private Button AutoNo9;
		private Button AutoNo8;
		private Button AutoNo7;
		private Button AutoNo6;
		private Button AutoNo5;
		private Label label31;
		private Button buttonUndo;
		private Label label32;
		private CustomTextBox textBoxTa;
		private Label label33;
		private CustomTextBox textBoxTb;
		private Label label34;

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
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
			this.groupBoxAutoSetting = new System.Windows.Forms.GroupBox();
			this.labelAutoTimeNo10 = new System.Windows.Forms.Label();
			this.labelAutoTimeNo6 = new System.Windows.Forms.Label();
			this.labelAutoTimeNo9 = new System.Windows.Forms.Label();
			this.labelAutoTimeNo1 = new System.Windows.Forms.Label();
			this.labelAutoTimeNo8 = new System.Windows.Forms.Label();
			this.labelAutoTimeNo2 = new System.Windows.Forms.Label();
			this.labelAutoTimeNo7 = new System.Windows.Forms.Label();
			this.labelAutoTimeNo3 = new System.Windows.Forms.Label();
			this.labelAutoTimeNo4 = new System.Windows.Forms.Label();
			this.AutoNo10 = new System.Windows.Forms.Button();
			this.AutoNo9 = new System.Windows.Forms.Button();
			this.AutoNo8 = new System.Windows.Forms.Button();
			this.AutoNo7 = new System.Windows.Forms.Button();
			this.AutoNo6 = new System.Windows.Forms.Button();
			this.AutoNo5 = new System.Windows.Forms.Button();
			this.AutoNo4 = new System.Windows.Forms.Button();
			this.AutoNo3 = new System.Windows.Forms.Button();
			this.AutoNo2 = new System.Windows.Forms.Button();
			this.AutoNo1 = new System.Windows.Forms.Button();
			this.labelAutoTimeNo5 = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.label31 = new System.Windows.Forms.Label();
			this.buttonUndo = new System.Windows.Forms.Button();
			this.label32 = new System.Windows.Forms.Label();
			this.textBoxTa = new DriveRecorderViewer.CustomTextBox();
			this.label33 = new System.Windows.Forms.Label();
			this.textBoxTb = new DriveRecorderViewer.CustomTextBox();
			this.label34 = new System.Windows.Forms.Label();
			this.groupBoxManualSetting.SuspendLayout();
			this.groupBoxAutoSetting.SuspendLayout();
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
			// groupBoxAutoSetting
			// 
			this.groupBoxAutoSetting.Controls.Add(this.labelAutoTimeNo10);
			this.groupBoxAutoSetting.Controls.Add(this.labelAutoTimeNo6);
			this.groupBoxAutoSetting.Controls.Add(this.labelAutoTimeNo9);
			this.groupBoxAutoSetting.Controls.Add(this.labelAutoTimeNo1);
			this.groupBoxAutoSetting.Controls.Add(this.labelAutoTimeNo8);
			this.groupBoxAutoSetting.Controls.Add(this.labelAutoTimeNo2);
			this.groupBoxAutoSetting.Controls.Add(this.labelAutoTimeNo7);
			this.groupBoxAutoSetting.Controls.Add(this.labelAutoTimeNo3);
			this.groupBoxAutoSetting.Controls.Add(this.labelAutoTimeNo4);
			this.groupBoxAutoSetting.Controls.Add(this.AutoNo10);
			this.groupBoxAutoSetting.Controls.Add(this.AutoNo9);
			this.groupBoxAutoSetting.Controls.Add(this.AutoNo8);
			this.groupBoxAutoSetting.Controls.Add(this.AutoNo7);
			this.groupBoxAutoSetting.Controls.Add(this.AutoNo6);
			this.groupBoxAutoSetting.Controls.Add(this.AutoNo5);
			this.groupBoxAutoSetting.Controls.Add(this.AutoNo4);
			this.groupBoxAutoSetting.Controls.Add(this.AutoNo3);
			this.groupBoxAutoSetting.Controls.Add(this.AutoNo2);
			this.groupBoxAutoSetting.Controls.Add(this.AutoNo1);
			this.groupBoxAutoSetting.Controls.Add(this.labelAutoTimeNo5);
			this.groupBoxAutoSetting.Location = new System.Drawing.Point(255, 31);
			this.groupBoxAutoSetting.Name = "groupBoxAutoSetting";
			this.groupBoxAutoSetting.Size = new System.Drawing.Size(230, 323);
			this.groupBoxAutoSetting.TabIndex = 4;
			this.groupBoxAutoSetting.TabStop = false;
			this.groupBoxAutoSetting.Text = "衝撃発生";
			// 
			// labelAutoTimeNo10
			// 
			this.labelAutoTimeNo10.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.labelAutoTimeNo10.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelAutoTimeNo10.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.labelAutoTimeNo10.Location = new System.Drawing.Point(62, 289);
			this.labelAutoTimeNo10.Name = "labelAutoTimeNo10";
			this.labelAutoTimeNo10.Size = new System.Drawing.Size(157, 20);
			this.labelAutoTimeNo10.TabIndex = 0;
			this.labelAutoTimeNo10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelAutoTimeNo6
			// 
			this.labelAutoTimeNo6.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.labelAutoTimeNo6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelAutoTimeNo6.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.labelAutoTimeNo6.Location = new System.Drawing.Point(62, 169);
			this.labelAutoTimeNo6.Name = "labelAutoTimeNo6";
			this.labelAutoTimeNo6.Size = new System.Drawing.Size(157, 20);
			this.labelAutoTimeNo6.TabIndex = 0;
			this.labelAutoTimeNo6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelAutoTimeNo9
			// 
			this.labelAutoTimeNo9.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.labelAutoTimeNo9.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelAutoTimeNo9.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.labelAutoTimeNo9.Location = new System.Drawing.Point(62, 259);
			this.labelAutoTimeNo9.Name = "labelAutoTimeNo9";
			this.labelAutoTimeNo9.Size = new System.Drawing.Size(157, 20);
			this.labelAutoTimeNo9.TabIndex = 0;
			this.labelAutoTimeNo9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelAutoTimeNo1
			// 
			this.labelAutoTimeNo1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.labelAutoTimeNo1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelAutoTimeNo1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.labelAutoTimeNo1.Location = new System.Drawing.Point(62, 19);
			this.labelAutoTimeNo1.Name = "labelAutoTimeNo1";
			this.labelAutoTimeNo1.Size = new System.Drawing.Size(157, 20);
			this.labelAutoTimeNo1.TabIndex = 0;
			this.labelAutoTimeNo1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelAutoTimeNo8
			// 
			this.labelAutoTimeNo8.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.labelAutoTimeNo8.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelAutoTimeNo8.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.labelAutoTimeNo8.Location = new System.Drawing.Point(62, 229);
			this.labelAutoTimeNo8.Name = "labelAutoTimeNo8";
			this.labelAutoTimeNo8.Size = new System.Drawing.Size(157, 20);
			this.labelAutoTimeNo8.TabIndex = 0;
			this.labelAutoTimeNo8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelAutoTimeNo2
			// 
			this.labelAutoTimeNo2.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.labelAutoTimeNo2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelAutoTimeNo2.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.labelAutoTimeNo2.Location = new System.Drawing.Point(62, 49);
			this.labelAutoTimeNo2.Name = "labelAutoTimeNo2";
			this.labelAutoTimeNo2.Size = new System.Drawing.Size(157, 20);
			this.labelAutoTimeNo2.TabIndex = 0;
			this.labelAutoTimeNo2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelAutoTimeNo7
			// 
			this.labelAutoTimeNo7.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.labelAutoTimeNo7.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelAutoTimeNo7.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.labelAutoTimeNo7.Location = new System.Drawing.Point(62, 199);
			this.labelAutoTimeNo7.Name = "labelAutoTimeNo7";
			this.labelAutoTimeNo7.Size = new System.Drawing.Size(157, 20);
			this.labelAutoTimeNo7.TabIndex = 0;
			this.labelAutoTimeNo7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelAutoTimeNo3
			// 
			this.labelAutoTimeNo3.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.labelAutoTimeNo3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelAutoTimeNo3.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.labelAutoTimeNo3.Location = new System.Drawing.Point(62, 79);
			this.labelAutoTimeNo3.Name = "labelAutoTimeNo3";
			this.labelAutoTimeNo3.Size = new System.Drawing.Size(157, 20);
			this.labelAutoTimeNo3.TabIndex = 0;
			this.labelAutoTimeNo3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelAutoTimeNo4
			// 
			this.labelAutoTimeNo4.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.labelAutoTimeNo4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelAutoTimeNo4.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.labelAutoTimeNo4.Location = new System.Drawing.Point(62, 109);
			this.labelAutoTimeNo4.Name = "labelAutoTimeNo4";
			this.labelAutoTimeNo4.Size = new System.Drawing.Size(157, 20);
			this.labelAutoTimeNo4.TabIndex = 0;
			this.labelAutoTimeNo4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// AutoNo10
			// 
			this.AutoNo10.Location = new System.Drawing.Point(11, 290);
			this.AutoNo10.Name = "AutoNo10";
			this.AutoNo10.Size = new System.Drawing.Size(45, 20);
			this.AutoNo10.TabIndex = 9;
			this.AutoNo10.Text = "No.10";
			this.AutoNo10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.AutoNo10.UseVisualStyleBackColor = true;
			this.AutoNo10.Click += new System.EventHandler(this.AutoNo_Click);
			// 
			// AutoNo9
			// 
			this.AutoNo9.Location = new System.Drawing.Point(11, 260);
			this.AutoNo9.Name = "AutoNo9";
			this.AutoNo9.Size = new System.Drawing.Size(45, 20);
			this.AutoNo9.TabIndex = 8;
			this.AutoNo9.Text = "No.9";
			this.AutoNo9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.AutoNo9.UseVisualStyleBackColor = true;
			this.AutoNo9.Click += new System.EventHandler(this.AutoNo_Click);
			// 
			// AutoNo8
			// 
			this.AutoNo8.Location = new System.Drawing.Point(11, 230);
			this.AutoNo8.Name = "AutoNo8";
			this.AutoNo8.Size = new System.Drawing.Size(45, 20);
			this.AutoNo8.TabIndex = 7;
			this.AutoNo8.Text = "No.8";
			this.AutoNo8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.AutoNo8.UseVisualStyleBackColor = true;
			this.AutoNo8.Click += new System.EventHandler(this.AutoNo_Click);
			// 
			// AutoNo7
			// 
			this.AutoNo7.Location = new System.Drawing.Point(11, 199);
			this.AutoNo7.Name = "AutoNo7";
			this.AutoNo7.Size = new System.Drawing.Size(45, 20);
			this.AutoNo7.TabIndex = 6;
			this.AutoNo7.Text = "No.7";
			this.AutoNo7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.AutoNo7.UseVisualStyleBackColor = true;
			this.AutoNo7.Click += new System.EventHandler(this.AutoNo_Click);
			// 
			// AutoNo6
			// 
			this.AutoNo6.Location = new System.Drawing.Point(11, 170);
			this.AutoNo6.Name = "AutoNo6";
			this.AutoNo6.Size = new System.Drawing.Size(45, 20);
			this.AutoNo6.TabIndex = 5;
			this.AutoNo6.Text = "No.6";
			this.AutoNo6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.AutoNo6.UseVisualStyleBackColor = true;
			this.AutoNo6.Click += new System.EventHandler(this.AutoNo_Click);
			// 
			// AutoNo5
			// 
			this.AutoNo5.Location = new System.Drawing.Point(11, 140);
			this.AutoNo5.Name = "AutoNo5";
			this.AutoNo5.Size = new System.Drawing.Size(45, 20);
			this.AutoNo5.TabIndex = 4;
			this.AutoNo5.Text = "No.5";
			this.AutoNo5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.AutoNo5.UseVisualStyleBackColor = true;
			this.AutoNo5.Click += new System.EventHandler(this.AutoNo_Click);
			// 
			// AutoNo4
			// 
			this.AutoNo4.Location = new System.Drawing.Point(11, 110);
			this.AutoNo4.Name = "AutoNo4";
			this.AutoNo4.Size = new System.Drawing.Size(45, 20);
			this.AutoNo4.TabIndex = 3;
			this.AutoNo4.Text = "No.4";
			this.AutoNo4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.AutoNo4.UseVisualStyleBackColor = true;
			this.AutoNo4.Click += new System.EventHandler(this.AutoNo_Click);
			// 
			// AutoNo3
			// 
			this.AutoNo3.Location = new System.Drawing.Point(11, 80);
			this.AutoNo3.Name = "AutoNo3";
			this.AutoNo3.Size = new System.Drawing.Size(45, 20);
			this.AutoNo3.TabIndex = 2;
			this.AutoNo3.Text = "No.3";
			this.AutoNo3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.AutoNo3.UseVisualStyleBackColor = true;
			this.AutoNo3.Click += new System.EventHandler(this.AutoNo_Click);
			// 
			// AutoNo2
			// 
			this.AutoNo2.Location = new System.Drawing.Point(11, 50);
			this.AutoNo2.Name = "AutoNo2";
			this.AutoNo2.Size = new System.Drawing.Size(45, 20);
			this.AutoNo2.TabIndex = 1;
			this.AutoNo2.Text = "No.2";
			this.AutoNo2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.AutoNo2.UseVisualStyleBackColor = true;
			this.AutoNo2.Click += new System.EventHandler(this.AutoNo_Click);
			// 
			// AutoNo1
			// 
			this.AutoNo1.Location = new System.Drawing.Point(11, 21);
			this.AutoNo1.Name = "AutoNo1";
			this.AutoNo1.Size = new System.Drawing.Size(45, 20);
			this.AutoNo1.TabIndex = 0;
			this.AutoNo1.Text = "No.1";
			this.AutoNo1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.AutoNo1.UseVisualStyleBackColor = true;
			this.AutoNo1.Click += new System.EventHandler(this.AutoNo_Click);
			// 
			// labelAutoTimeNo5
			// 
			this.labelAutoTimeNo5.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.labelAutoTimeNo5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelAutoTimeNo5.Font = new System.Drawing.Font("ＭＳ ゴシック", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.labelAutoTimeNo5.Location = new System.Drawing.Point(62, 139);
			this.labelAutoTimeNo5.Name = "labelAutoTimeNo5";
			this.labelAutoTimeNo5.Size = new System.Drawing.Size(157, 20);
			this.labelAutoTimeNo5.TabIndex = 0;
			this.labelAutoTimeNo5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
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
			this.buttonOk.Location = new System.Drawing.Point(410, 2);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(75, 23);
			this.buttonOk.TabIndex = 2;
			this.buttonOk.Text = "OK";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// label31
			// 
			this.label31.AutoSize = true;
			this.label31.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label31.Location = new System.Drawing.Point(180, 3);
			this.label31.Name = "label31";
			this.label31.Size = new System.Drawing.Size(219, 19);
			this.label31.TabIndex = 0;
			this.label31.Text = "マークポイントリスト";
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
			this.label32.Location = new System.Drawing.Point(95, 363);
			this.label32.Name = "label32";
			this.label32.Size = new System.Drawing.Size(107, 12);
			this.label32.TabIndex = 0;
			this.label32.Text = "選択した時刻の 前";
			this.label32.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxTa
			// 
			this.textBoxTa.Enabled = false;
			this.textBoxTa.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.textBoxTa.Location = new System.Drawing.Point(202, 360);
			this.textBoxTa.MaxLength = 2;
			this.textBoxTa.Name = "textBoxTa";
			this.textBoxTa.PermitChars = DriveRecorderViewer.CustomTextBox.CharacterType.Disit;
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
			this.label33.Location = new System.Drawing.Point(221, 363);
			this.label33.Name = "label33";
			this.label33.Size = new System.Drawing.Size(53, 12);
			this.label33.TabIndex = 7;
			this.label33.Text = "秒 ～ 後";
			// 
			// textBoxTb
			// 
			this.textBoxTb.Enabled = false;
			this.textBoxTb.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.textBoxTb.Location = new System.Drawing.Point(274, 360);
			this.textBoxTb.MaxLength = 2;
			this.textBoxTb.Name = "textBoxTb";
			this.textBoxTb.PermitChars = DriveRecorderViewer.CustomTextBox.CharacterType.Disit;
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
			this.label34.Location = new System.Drawing.Point(293, 363);
			this.label34.Name = "label34";
			this.label34.Size = new System.Drawing.Size(107, 12);
			this.label34.TabIndex = 7;
			this.label34.Text = "秒 を再生します。";
			// 
			// FormMarker
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(492, 382);
			this.Controls.Add(this.textBoxTb);
			this.Controls.Add(this.label34);
			this.Controls.Add(this.label33);
			this.Controls.Add(this.textBoxTa);
			this.Controls.Add(this.label32);
			this.Controls.Add(this.label31);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonUndo);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.groupBoxAutoSetting);
			this.Controls.Add(this.groupBoxManualSetting);
			this.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormMarker";
			this.ShowInTaskbar = false;
			this.Text = "マークポイント";
			this.Load += new System.EventHandler(this.FormMarker_Load);
			this.VisibleChanged += new System.EventHandler(this.FormMarker_VisibleChanged);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMarker_FormClosing);
			this.groupBoxManualSetting.ResumeLayout(false);
			this.groupBoxAutoSetting.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// Manual items first, then auto items, each group in the order its Controls collection
		/// yields the buttons. mCurrentIndex indexes this list.
		/// </summary>
		private List<SelectItem>	listItemSelect;
		private ClassDebugLog		dlog;					//デバック用表示
		private CommonData			comData;
		/// <summary>
		/// Filled by Init(true) from PlayMinPosOffset with FILE_TOP. DateRangeCheck uses it as the
		/// lower bound for Ta.
		/// </summary>
		private uint				mTtUtcOffset;			//再生開始時刻 オフセット
		/// <summary>
		/// Filled by Init(true) from PlayMaxPosOffset with FILE_LAST. DateRangeCheck uses it as the
		/// upper bound for Tb.
		/// </summary>
		private uint				mTeUtcOffset;			//再生終了時刻 オフセット
		private DateTime			baseT;					//基準時刻
		/// <summary>
		/// -1 means nothing is selected. Every handler that indexes listItemSelect checks for this
		/// first.
		/// </summary>
		private int					mCurrentIndex;			//選択制御オブジェクト配列位置
		/// <summary>
		/// Invoked after the form hides itself on a user close.
		/// </summary>
		private MarkerEvent			dialogEvent;			//FormMain親フォームイベント呼び出し

		public FormMarker( CommonData com )
		{
			comData = com;
			dlog = new ClassDebugLog( this );
			baseT	= DateTime.Parse("1/1/1970 00:00:00");

			InitializeComponent();

			//前選択オブジェクト定義
			this.listItemSelect = new List<SelectItem>();
			this.mCurrentIndex = -1;

			//コントロールセットの選択確認
			SelectItem item;
			string str;
			foreach( Control ctr in this.groupBoxManualSetting.Controls )
			{
				// Only the buttons match here, because the label names contain "ManualTimeNo" and
				// not "ManualNo".
				if( ctr.Name.Contains("ManualNo") )
				{
					//共通選択アイテム
					item = new SelectItem();
					item.numLabel = ctr;
					// Takes the numeric suffix, so "ManualNo10" gives "10" and is paired with
					// "labelManualTimeNo10". Element 0 is used directly, so the matching label
					// must exist.
					str = ctr.Name.Substring("ManualNo".Length, ctr.Name.Length - "ManualNo".Length);
					Control[] timectrl = groupBoxManualSetting.Controls.Find("labelManualTimeNo"+str, true);
					item.timeLabel = timectrl[0];
					item.fSelected = false;
					this.listItemSelect.Add( item );
					// Every item starts disabled, and MakerFileOpen enables only the ones that
					// have data.
					item.numLabel.Enabled = false;
					item.timeLabel.Enabled = false;
				}
			}
			foreach( Control ctr in this.groupBoxAutoSetting.Controls )
			{
				// As in the manual loop, "labelAutoTimeNo" names do not contain "AutoNo", so only
				// buttons match.
				if( ctr.Name.Contains("AutoNo") )
				{
					//共通選択アイテム
					item = new SelectItem();
					item.numLabel = ctr;
					str = ctr.Name.Substring("AutoNo".Length, ctr.Name.Length - "AutoNo".Length);
					Control[] timectrl = groupBoxAutoSetting.Controls.Find("labelAutoTimeNo"+str, true);
					item.timeLabel = timectrl[0];
					item.fSelected = false;
					this.listItemSelect.Add( item );
					item.numLabel.Enabled = false;
					item.timeLabel.Enabled = false;
				}
			}

			//キャンセルボタンは初期値と等しいので無効に設定
			buttonCancel.Enabled = false;
		}

		/// <summary>
		/// フォーム初期化処理
		/// </summary>
		public void Init( bool bEnable )
		{
			// OK stays disabled until ControlSelected picks an item.
			buttonOk.Enabled = false;
			buttonCancel.Enabled = true;

			if( bEnable == true )
			{
				// Both offsets must be read before MakerFileOpen, because DateRangeCheck compares
				// each mark against them.
				comData.PlayMinPosOffset( PlayTimeMin.FILE_TOP,  ref mTtUtcOffset );
				comData.PlayMaxPosOffset( PlayTimeMax.FILE_LAST, ref mTeUtcOffset );
				// Shows 10/10 with the boxes disabled until an item is selected.
				TimeRangeControl( false, 10, 10 );
				MakerFileOpen();

			}
			else
			{
				// Clears any highlight and selection before the labels are blanked and the buttons
				// disabled.
				AllNoSelect();

				labelManualTimeNo1.Text = "";
				labelManualTimeNo2.Text = "";
				labelManualTimeNo3.Text = "";
				labelManualTimeNo4.Text = "";
				labelManualTimeNo5.Text = "";
				labelManualTimeNo6.Text = "";
				labelManualTimeNo7.Text = "";
				labelManualTimeNo8.Text = "";
				labelManualTimeNo9.Text = "";
				labelManualTimeNo10.Text = "";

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

				labelAutoTimeNo1.Text = "";
				labelAutoTimeNo2.Text = "";
				labelAutoTimeNo3.Text = "";
				labelAutoTimeNo4.Text = "";
				labelAutoTimeNo5.Text = "";
				labelAutoTimeNo6.Text = "";
				labelAutoTimeNo7.Text = "";
				labelAutoTimeNo8.Text = "";
				labelAutoTimeNo9.Text = "";
				labelAutoTimeNo10.Text = "";

				this.AutoNo1.Enabled = false;
				this.AutoNo2.Enabled = false;
				this.AutoNo3.Enabled = false;
				this.AutoNo4.Enabled = false;
				this.AutoNo5.Enabled = false;
				this.AutoNo6.Enabled = false;
				this.AutoNo7.Enabled = false;
				this.AutoNo8.Enabled = false;
				this.AutoNo9.Enabled = false;
				this.AutoNo10.Enabled = false;


			}
		}

		/// <summary>
		/// マークポイントファイルよりヘッダ情報取得
		/// </summary>
		private void MakerFileOpen()
		{
			buttonUndo.Enabled = false;
			buttonCancel.Enabled = false;

			int i, j;
			uint ts;
			string textNo;
			SelectItem target;

			// Walks the array from index 9 down to 0 and gives each filled entry the next label
			// from No.1 upward. If only indices 9 and 4 hold data, index 9 shows at No.1 and index
			// 4 at No.2, and No.3 to No.10 stay disabled. Entries with tick 0 or a null string are
			// skipped and use up no label number.
			i=9; j=1;
			while( i >= 0 )
			{
				ts = comData.mMarkData.autoTick[i];
				if( (ts!=0) && (comData.mMarkData.autoTimeStr[i]!=null) )
				{
					//複数ありうる表示場所ラベル名最新判定手段浅い・・・
					textNo = "labelAutoTimeNo" + (j++);
					target = FindControl( textNo );
					if( target != null )
					{
						target.TsUtcOffset = ts;
						target.timeLabel.Text = comData.mMarkData.autoTimeStr[i];
						this.DateRangeCheck( target, comData.mMarkData.autoTsEnable[i] );
						// Both controls are enabled or disabled together from the bEnable that
						// DateRangeCheck just stored.
						target.timeLabel.Enabled = target.numLabel.Enabled = target.bEnable;
					}
				}
				i--;
			}
			// Same mapping for manual marks, with an independent label counter.
			i=9; j=1;
			while( i >= 0 )
			{
				ts = comData.mMarkData.manuTick[i];
				if( (ts!=0) && (comData.mMarkData.manuTimeStr[i]!=null) )
				{
					textNo = "labelManualTimeNo" + (j++);
					target = FindControl( textNo );
					if( target != null )
					{
						target.TsUtcOffset = ts;
						target.timeLabel.Text = comData.mMarkData.manuTimeStr[i];
						this.DateRangeCheck( target, comData.mMarkData.manuTsEnable[i] );
						target.timeLabel.Enabled = target.numLabel.Enabled = target.bEnable;
					}
				}
				i--;
			}
		}

		/// <summary>
		/// 再生時刻入力可否制御
		/// </summary>
		/// <param name="bEnable"></param>
		/// <param name="ta"></param>
		/// <param name="tb"></param>
		private void TimeRangeControl( bool bEnable, uint ta, uint tb )
		{
			// Setting Text fires the TextChanged handlers, which return early while mCurrentIndex
			// is -1.
			textBoxTa.Enabled = bEnable;
			textBoxTb.Enabled = bEnable;
			textBoxTa.Text = ta.ToString();
			textBoxTb.Text = tb.ToString();
		}

		/// <summary>
		/// 時刻を既定値の再生幅に戻す
		///　停止状態の場合しか機能しない
		/// </summary>
		private void TimeRangeDef( int index )
		{ 
			// Ignores an out-of-range index, including -1.
			if( (index < 0) || (listItemSelect.Count-1 < index) ) return;
		
			listItemSelect[index].UserValueTa = listItemSelect[index].defValueTa;
			listItemSelect[index].UserValueTb = listItemSelect[index].defValueTb;
			TimeRangeControl( true, listItemSelect[index].defValueTa, listItemSelect[index].defValueTb );
			buttonUndo.Enabled = false;
			buttonCancel.Enabled = false;
		}

		/// <summary>
		/// Ta is limited by the seconds between the file start and the mark, capped at 99 to fit
		/// the two-digit box, with a default of 10, or the whole gap when it is shorter. With
		/// mTt=1000: Ts=1004 gives max 4 and default 4; Ts=1050 gives max 50 and default 10;
		/// Ts=1200 gives max 99 and default 10. Tb mirrors this against mTe: with mTe=2000, Ts=1995
		/// gives max 5 and default 5; Ts=1950 gives max 50 and default 10; Ts=1500 gives max 99 and
		/// default 10.
		/// </summary>
		private bool DateRangeCheck( SelectItem item, bool bEnable )
		{
			//再生開始時刻ペア制御
			if( mTtUtcOffset <= item.TsUtcOffset && item.TsUtcOffset < mTtUtcOffset + 10 )
			{
				item.TaRangeMin = 0;
				item.TaRangeMax = item.TsUtcOffset - mTtUtcOffset;
				item.defValueTa = item.TaRangeMax;
			}
			if( mTtUtcOffset + 10 <= item.TsUtcOffset && item.TsUtcOffset <=  mTtUtcOffset + 99 )
			{
				item.TaRangeMin = 0;
				item.TaRangeMax = item.TsUtcOffset - mTtUtcOffset;
				item.defValueTa = 10;
			}
			if( mTtUtcOffset + 99 < item.TsUtcOffset )
			{
				item.TaRangeMin = 0;
				item.TaRangeMax = 99;
				item.defValueTa = 10;
			}
			if( item.TsUtcOffset < mTtUtcOffset )
			{
				item.TaRangeEnable = false;
			}

			//再生終了時刻ペア制御
			if( item.TsUtcOffset < (int)(mTeUtcOffset-99) )
			{
				item.TbRangeMin = 0;
				item.TbRangeMax = 99;
				item.defValueTb = 10;
			}
			if( (int)(mTeUtcOffset-99) <= item.TsUtcOffset && item.TsUtcOffset <= (int)(mTeUtcOffset -10) )
			{
				item.TbRangeMin = 0;
				item.TbRangeMax = mTeUtcOffset - item.TsUtcOffset;
				item.defValueTb = 10;
			}
			if( (int)(mTeUtcOffset-10) < item.TsUtcOffset && item.TsUtcOffset <= mTeUtcOffset )
			{
				item.TbRangeMin = 0;
				item.TbRangeMax = mTeUtcOffset - item.TsUtcOffset;
				item.defValueTb = mTeUtcOffset - item.TsUtcOffset;
			}
			if( item.TsUtcOffset < mTtUtcOffset )
			{
				item.TbRangeEnable = false;
			}
			
			// User and last-OK values both start at the defaults, so reset and undo begin disabled
			// for a freshly loaded item. The method returns true in every case.
			item.LastOkValueTa = item.UserValueTa = item.defValueTa;
			item.LastOkValueTb = item.UserValueTb = item.defValueTb;
			item.bEnable = bEnable;
			return( true );

		}

		#region デリゲート ウィンドウ閉じにより非表示の場合
		/// <summary>
		/// ウィンドウ閉じにより非表示の場合
		/// </summary>
		private void FormMarker_FormClosing( object sender, FormClosingEventArgs e )
		{
			// Only a user close is cancelled; other close reasons let the form close.
			if( e.CloseReason == CloseReason.UserClosing )
			{
				e.Cancel = true;

				//閉じずに非表示 表示階層前面表示（デフォルト使い方） 本体の選択状態を解除
				this.Hide();
				// Owner must be set, because it is used without a null check here.
				this.Owner.Activate();
				AllNoSelect();
				if( dialogEvent != null ) dialogEvent();
				// Stores the position and a hidden flag in the settings; FormMarker_Load reads the
				// position back.
				DriveRecorderViewer.Properties.Settings.Default.FormMarkerPos = this.Location;
				DriveRecorderViewer.Properties.Settings.Default.FormMarkerVisible = false ;
			}
		}
		/// <summary>
		/// フォーム表示・非表示実行中にイベント発生時の処理
		/// などを外部から設定可能にする。
		/// </summary>
		public MarkerEvent DialogEvent
		{
			// Write-only; each assignment replaces the previous handler.
			set
			{
				this.dialogEvent = value;
			}
		}
		#endregion
		#region Validating関連
		private void textBoxTa_Validating( object sender, CancelEventArgs e )
		{
			uint inputTa = 0;
			if( mCurrentIndex < 0 ) return;

			uint taMax   = listItemSelect[mCurrentIndex].TaRangeMax;
			try 
			{
				// Throws on empty text, non-digits or values beyond uint. The catch sends those to
				// the error path below.
				inputTa = System.Convert.ToUInt32( textBoxTa.Text, 10 );
				if( 0 <= inputTa && inputTa <= taMax )
				{
					// The value is stored before the reset and undo buttons are re-evaluated, so
					// both checks see it.
					listItemSelect[mCurrentIndex].UserValueTa = inputTa;
					textBoxTa.Text = inputTa.ToString();

					//キャンセルボタンの有効無効判定
					if( listItemSelect[mCurrentIndex].UserValueTa != listItemSelect[mCurrentIndex].defValueTa ||
						listItemSelect[mCurrentIndex].UserValueTb != listItemSelect[mCurrentIndex].defValueTb )
					{
						buttonCancel.Enabled = true;
					}
					else
					{
						buttonCancel.Enabled = false;
					}
					//やり直しボタンの有効無効判定
					if( listItemSelect[mCurrentIndex].UserValueTa != listItemSelect[mCurrentIndex].LastOkValueTa ||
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
			}
			catch
			{}


			// Example: with TaRangeMax 4, typing 7 shows "0～4". Cancelling keeps focus in the box,
			// and the text reverts to the last accepted UserValueTa.
			EditValidatingPopUpShow( taMax );
			e.Cancel = true;
			textBoxTa.Text = listItemSelect[mCurrentIndex].UserValueTa.ToString();
		}

		private void textBoxTb_Validating( object sender, CancelEventArgs e )
		{
			if( mCurrentIndex < 0 ) return;

			uint inputTb = 0;
			uint tbMax   = listItemSelect[mCurrentIndex].TbRangeMax;
			try
			{
				// Same parsing and rules as Ta, checked against TbRangeMax.
				inputTb = System.Convert.ToUInt32( textBoxTb.Text, 10 );
				if ( 0 <= inputTb && inputTb <= tbMax )
				{
					listItemSelect[mCurrentIndex].UserValueTb = inputTb;
					textBoxTb.Text = inputTb.ToString();

					//キャンセルボタンの有効判定
					if( listItemSelect[mCurrentIndex].UserValueTa != listItemSelect[mCurrentIndex].defValueTa ||
						listItemSelect[mCurrentIndex].UserValueTb != listItemSelect[mCurrentIndex].defValueTb )
					{
						buttonCancel.Enabled = true;
					}
					else
					{
						buttonCancel.Enabled = false;
					}
					//やり直しボタンの有効無効判定
					if( listItemSelect[mCurrentIndex].UserValueTa != listItemSelect[mCurrentIndex].LastOkValueTa ||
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
			}
			catch
			{}

			// Rejects the input, keeps focus, and restores the stored Tb.
			EditValidatingPopUpShow( tbMax );
			e.Cancel = true;
			textBoxTb.Text = listItemSelect[mCurrentIndex].UserValueTb.ToString();
		}
		#endregion

		#region Load･Show実行直前つないだ処理
		private void FormMarker_VisibleChanged( object sender, EventArgs e )
		{
		}
		#endregion

		#region 値入力エラー表示
		/// <summary>
		/// 値外エラーポップアップ
		/// </summary>
		private void EditValidatingPopUpShow( uint max )
		{
			// Modal one-button dialog that names the allowed range; it is disposed once closed.
			DriveRecorderViewer.Forms.PopUp ppe = new DriveRecorderViewer.Forms.PopUp();
			ppe.button1.Visible = true;
			ppe.button2.Visible = false;

			ppe.Text = "値の入力";
			ppe.label_Text.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			ppe.label_Text.Text = string.Format( "0～{0}の値を入力してください", max );

			ppe.Size = new Size( 240, 120 );
			ppe.button1.Text = "OK";
			ppe.button1.Location = new Point( ( ppe.Size.Width / 2 - ppe.button2.Size.Width / 2 ), ppe.button1.Location.Y );
			ppe.StartPosition = FormStartPosition.CenterParent;
			ppe.ShowDialog();
			ppe.Dispose();
		}
		private void OkValidatingPopUpShow( string msg )
		{
			// Same dialog with free text. It shows the OK-time lookup failure message, which can
			// span several lines.
			DriveRecorderViewer.Forms.PopUp ppe = new DriveRecorderViewer.Forms.PopUp();
			ppe.button1.Visible = true;
			ppe.button2.Visible = false;

			ppe.Text = "値の入力";
			ppe.label_Text.Text = msg;

			ppe.Size = new Size( 240, 120 );
			ppe.button1.Text = "OK";
			ppe.button1.Location = new Point( ( ppe.Size.Width / 2 - ppe.button2.Size.Width / 2 ), ppe.button1.Location.Y );
			ppe.StartPosition = FormStartPosition.CenterParent;
			ppe.ShowDialog();
			ppe.Dispose();
		}
		
		/// <summary>
		/// 最終有効ユーザー値に戻す
		/// </summary>
		private void buttonUndo_Click( object sender, EventArgs e )
		{
			if( 0 <= mCurrentIndex && mCurrentIndex <= listItemSelect.Count-1 )
			{
				// The stored values go back too, as buttonCancel_Click does, so OK plays the range
				// the boxes show.
				listItemSelect[mCurrentIndex].UserValueTa = listItemSelect[mCurrentIndex].LastOkValueTa;
				listItemSelect[mCurrentIndex].UserValueTb = listItemSelect[mCurrentIndex].LastOkValueTb;
				textBoxTa.Text = listItemSelect[mCurrentIndex].LastOkValueTa.ToString();
				textBoxTb.Text = listItemSelect[mCurrentIndex].LastOkValueTb.ToString();

				buttonUndo.Enabled = false;
				// Reset is enabled only if the restored values differ from the defaults.
				if( listItemSelect[mCurrentIndex].LastOkValueTa == listItemSelect[mCurrentIndex].defValueTa &&
					listItemSelect[mCurrentIndex].LastOkValueTb == listItemSelect[mCurrentIndex].defValueTb )
				{
					buttonCancel.Enabled = false;
				}
				else
				{
					buttonCancel.Enabled = true;
				}
			}
		}
		#endregion

		#region キャンセルボタン 選択条件から既定値の再生幅に戻す
		/// <summary>
		/// 選択条件から既定値の再生幅に戻す
		/// </summary>
		private void buttonCancel_Click( object sender, EventArgs e )
		{
			// buttonCancel has DialogResult.Cancel and is the form's CancelButton, so clearing the
			// result here keeps the click or Esc from closing the form.
			DialogResult = DialogResult.None; 

			if( 0 <= mCurrentIndex && mCurrentIndex <= listItemSelect.Count-1 )
			{
				// Restores the defaults in both the stored values and the boxes. Undo then
				// reflects whether the defaults differ from the last applied values.
				listItemSelect[mCurrentIndex].UserValueTa = listItemSelect[mCurrentIndex].defValueTa;
				listItemSelect[mCurrentIndex].UserValueTb = listItemSelect[mCurrentIndex].defValueTb;
				textBoxTa.Text = listItemSelect[mCurrentIndex].defValueTa.ToString();
				textBoxTb.Text = listItemSelect[mCurrentIndex].defValueTb.ToString();

				buttonCancel.Enabled = false;
				if( listItemSelect[mCurrentIndex].defValueTa == listItemSelect[mCurrentIndex].LastOkValueTa &&
					listItemSelect[mCurrentIndex].defValueTb == listItemSelect[mCurrentIndex].LastOkValueTb )
				{
					buttonUndo.Enabled = false;
				}
				else
				{
					buttonUndo.Enabled = true;
				}

			}
		}
		#endregion

		#region OKボタン
		/// <summary>
		/// 実行処理
		/// </summary>
		private void buttonOk_Click( object sender, EventArgs e )
		{
			if( mCurrentIndex == -1 ) return;

			// Start is the mark minus Ta and end is the mark plus Tb. For example ts=1050, Ta=10,
			// Tb=10 gives 1040 and 1060. PlayTimeFindList returns -1 when no entry matches.
			uint ts = listItemSelect[mCurrentIndex].TsUtcOffset;
			uint userTa = ts - listItemSelect[mCurrentIndex].UserValueTa;
			uint userTb = ts + listItemSelect[mCurrentIndex].UserValueTb;
			int  stPlayUsrpos=-1, edPlayUsrpos=-1;
			// The int cast stops the lookup when Ta exceeds ts and the unsigned subtraction wraps,
			// for example ts=5 and Ta=10.
			if( 0 <= (int)userTa ) stPlayUsrpos = comData.PlayTimeFindList( userTa );
			edPlayUsrpos = comData.PlayTimeFindList( userTb );
			// Retries one second earlier for the start: 1040 not found tries 1039.
			if( stPlayUsrpos == -1 )
			{
				userTa = ts - (listItemSelect[mCurrentIndex].UserValueTa+1);
				if( 0 <= (int)userTa ) stPlayUsrpos = comData.PlayTimeFindList( userTa );
			}
			// Retries one second earlier for the end: 1060 not found tries 1059.
			if( edPlayUsrpos == -1 )
			{
				userTb = ts + (listItemSelect[mCurrentIndex].UserValueTb-1);
				edPlayUsrpos = comData.PlayTimeFindList( userTb );
			}
			
			// If either end is still missing, converts both times for display, lists only the
			// missing ones, and applies nothing.
			if( stPlayUsrpos==-1 || edPlayUsrpos==-1 )
			{
				DateTime ttt1=new DateTime(0);
				DateTime ttt2=new DateTime(0);
				comData.UtcTimeIntConvert( ref ttt1, userTa );
				comData.UtcTimeIntConvert( ref ttt2, userTb );
				
				string str = string.Format("ファイル内に該当する時刻が見つかりません。\n\n");
				if( stPlayUsrpos==-1 )
				{
					str += string.Format("      開始時刻:\"{0:yyyy/MM/dd} {1:00}:{2:00}'{3:00}\"\n", ttt1.Date, ttt1.Hour, ttt1.Minute, ttt1.Second );
				}
				if( edPlayUsrpos==-1 )
				{
					str += string.Format("      終了時刻:\"{0:yyyy/MM/dd} {1:00}:{2:00}'{3:00}\"\n", ttt2.Date, ttt2.Hour, ttt2.Minute, ttt2.Second );
				}
				OkValidatingPopUpShow( str );
				return;
			}

			// On success, hands the two positions to comData and records the applied values as the
			// new undo target.
			comData.SetPlayUserPos( stPlayUsrpos, edPlayUsrpos );
			comData.ReadSettingGMapsComp = false ;
			listItemSelect[mCurrentIndex].LastOkValueTa = listItemSelect[mCurrentIndex].UserValueTa;
			listItemSelect[mCurrentIndex].LastOkValueTb = listItemSelect[mCurrentIndex].UserValueTb;
			
			//マーカーファイルを保存する必要はなくなった
			buttonUndo.Enabled = false;

			//本体に制御を返し各関数の制御を有効にする
			Owner.Activate();

		}
		#endregion


		/// <summary>
		/// Linear search by time-label name; returns null when no item matches.
		/// </summary>
		private  SelectItem FindControl( string stName )
		{
			foreach( SelectItem item in listItemSelect )
			{
				if( item.timeLabel.Name.CompareTo( stName ) == 0)
				{
					return item;
				}
			}
			return null;
		}

		#region クリック処理
		/// <summary>
		/// Resets the boxes and buttons first, then walks the list with i matching each item's
		/// index. Clicking the selected item again deselects it and leaves nothing selected.
		/// Clicking another item selects it and unhighlights the rest. Disabled items cannot be
		/// selected.
		/// </summary>
		private void ControlSelected(object sender)
		{
			//処理開始前クリア
			textBoxTa.Text = null;
			textBoxTb.Text = null;

			int i=0;
			mCurrentIndex = -1;

			// These assignments happen while mCurrentIndex is -1, so the TextChanged handlers
			// return early.
			textBoxTa.Text = "10";
			textBoxTb.Text = "10";
			this.textBoxTa.Enabled = false;
			this.textBoxTb.Enabled = false;
			this.buttonUndo.Enabled = false;
			this.buttonCancel.Enabled = false;
			this.buttonOk.Enabled = false;

			listItemSelect.ForEach( delegate(SelectItem item) 
			{ 
				if( item.numLabel.Equals( sender ) )
				{
					if( item.bEnable == true )
					{
						if( item.fSelected )
						{
							item.timeLabel.ForeColor = System.Drawing.Color.Black;
							item.timeLabel.BackColor = System.Drawing.Color.White;
							item.fSelected = false;
						}
						else
						{
							item.timeLabel.ForeColor = System.Drawing.Color.White;
							item.timeLabel.BackColor = System.Drawing.Color.Blue;
							item.fSelected = true;
							this.textBoxTa.Enabled = true;
							this.textBoxTb.Enabled = true;
							mCurrentIndex = i;
							// Setting Text here fires TextChanged while Tb still holds its old
							// text. The explicit undo check below runs afterwards and sets the
							// final state.
							this.textBoxTa.Text = item.UserValueTa.ToString();
							this.textBoxTb.Text = item.UserValueTb.ToString();

							//リセットさせるとの値が同じ(Defaults)であるかでボタンをグレーにする・有効にするを判定
							if( item.UserValueTa != item.defValueTa || item.UserValueTb != item.defValueTb )
							{
								this.buttonCancel.Enabled = true;
							}
							else
							{
								this.buttonCancel.Enabled = false;
							}

							//戻す値と実際最後の有効値とが同じかでグレーにする・有効にするを判定
							if( item.UserValueTa != item.LastOkValueTa || item.UserValueTb != item.LastOkValueTb )
							{
								this.buttonUndo.Enabled = true;
							}
							else
							{
								this.buttonUndo.Enabled = false;
							}

							// OK is enabled only when an item ends up selected.
							this.buttonOk.Enabled = true;
						}
					}
				}
				else if( item.bEnable == true )
				{
					item.timeLabel.ForeColor = System.Drawing.Color.Black;
					item.timeLabel.BackColor = System.Drawing.Color.White;
					item.fSelected = false;
				}
				i++;
			} );
			this.Invalidate();
		}

		private void AllNoSelect()
		{
			listItemSelect.ForEach( delegate(SelectItem item) 
			{ 
				if( item.bEnable == true )
				{
					item.timeLabel.ForeColor = System.Drawing.Color.Black;
					item.timeLabel.BackColor = System.Drawing.Color.White;
					item.fSelected = false;
				}
			} );

			// TextChanged still runs here with the old index, but undo is disabled right after,
			// which sets the final state.
			this.textBoxTa.Text = "10";
			this.textBoxTb.Text = "10";
			this.textBoxTa.Enabled = false;
			this.textBoxTb.Enabled = false;
			this.buttonUndo.Enabled = false;
			this.buttonCancel.Enabled = false;
			this.buttonOk.Enabled = false;
			
			mCurrentIndex = -1;
		}
		#endregion

		private void ManualNo_Click( object sender, EventArgs e )
		{
			// Manual and auto buttons share ControlSelected, which tells them apart by comparing
			// sender with each numLabel.
			ControlSelected(sender);
		}

		private void AutoNo_Click( object sender, EventArgs e )
		{
			ControlSelected(sender);
		}

		public string GetLabelManualTimeNo( int No )
		{
			// Accepts 0 to 10, but no label 0 exists, so 0 returns null. After Init(false) the
			// labels hold empty strings.
			if( No < 0 || 10 < No ) return( null );
			
			foreach( Control ctr in this.groupBoxManualSetting.Controls )
			{
				if( ctr.Name == ("labelManualTimeNo" + No) )
				{
					return( ctr.Text );
				}
			}
			return( null );
		}
		/// <summary>
		/// Same lookup for the impact-mark labels.
		/// </summary>
		public string GetLabelAutoTimeNo( int No )
		{
			if( No < 0 || 10 < No ) return( null );
			
			foreach( Control ctr in this.groupBoxAutoSetting.Controls )
			{
				if( ctr.Name == ("labelAutoTimeNo" + No) )
				{
					return( ctr.Text );
				}
			}
			return( null );
		}

		private void FormMarker_Load( object sender, EventArgs e )
		{
			dlog.WriteLine( "マーカーフォームの位置決め" );
			// Restores the saved position only when its X exceeds -10000; otherwise default
			// placement applies.
			if( DriveRecorderViewer.Properties.Settings.Default.FormMarkerPos.X > -10000 )
			{
				this.Location = DriveRecorderViewer.Properties.Settings.Default.FormMarkerPos ;
			}
		}
		private void textBox_Click( object sender, EventArgs e )
		{
			// Selects all text so typing replaces the two-digit value.
			TextBox ted = (TextBox)sender;
			ted.SelectAll();
		}

		private void textBoxTa_TextChanged( object sender, EventArgs e )
		{
			if( mCurrentIndex < 0 ) return;
		
			// Compares text against the last applied values, so undo updates while typing. This is
			// a string comparison, so "05" and 5 count as different.
			if( textBoxTa.Text != listItemSelect[mCurrentIndex].LastOkValueTa.ToString() ||
				textBoxTb.Text != listItemSelect[mCurrentIndex].LastOkValueTb.ToString() )
			{
				buttonUndo.Enabled = true;
			}
			else
			{
				buttonUndo.Enabled = false;
			}
		}
		private void textBoxTb_TextChanged( object sender, EventArgs e )
		{
			if( mCurrentIndex < 0 ) return;
			
			// Same check as the Ta handler, run when the Tb text changes.
			if( textBoxTa.Text != listItemSelect[mCurrentIndex].LastOkValueTa.ToString() ||
				textBoxTb.Text != listItemSelect[mCurrentIndex].LastOkValueTb.ToString() )
			{
				buttonUndo.Enabled = true;
			}
			else
			{
				buttonUndo.Enabled = false;
			}
		}
	}
}
