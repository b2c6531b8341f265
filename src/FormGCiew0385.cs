/*
 * Shows a recorded speed trace as a line graph and lets the user jump to points where speed
 * crosses a threshold. The graph is drawn into the offscreen bitmap graphImage, which is also
 * handed to comData. BackGroundDraw clears it and draws the axes and ticks, ForGroundDraw plots
 * the speed line and the play cursor, and the Paint handler copies the bitmap to the picture box.
 * Init(true) starts a thread that polls every 100 ms, calls ScaleChange to thin out the data when
 * the range is wider than the plot, then redraws both layers. Each search first snapshots the
 * criteria into the Save* fields, which Undo restores, and every drawer takes a lock on
 * graphImage.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace DriveRecorderViewer
{
	public partial class FormGCiew0385 : Form
	{
		/// <summary>
		/// True means a sample matches when its speed is at or above the threshold ("以上"), false
		/// when it is strictly below. The live value follows the toggle button; SavefSearchMethod
		/// is the snapshot that DataComparison reads and that Undo restores.
		/// </summary>
		bool fSearchMethod = true;
		bool SavefSearchMethod = true;
		
		/// <summary>
		/// Pairs of values at index 0 and 1, copied into the Save arrays by Search and copied back
		/// by buttonUndo_Click.
		/// </summary>
		string[] Box1 = new string[2];
		string[] Box2 = new string[2];
		string[] Box3 = new string[2];
		
		string[] SaveBox1 = new string[2];
		string[] SaveBox2 = new string[2];
		string[] SaveBox3 = new string[2];
		
		/// <summary>
		/// Like the Box arrays: saved on each search, restored on undo, and reset to false by the
		/// constructor and by Init(false).
		/// </summary>
		bool[] Check1 = new bool[2];
		bool[] Check2 = new bool[2];
		bool[] Check3 = new bool[2];
		
		bool[] SaveCheck1 = new bool[2];
		bool[] SaveCheck2 = new bool[2];
		bool[] SaveCheck3 = new bool[2];
		
		/// <summary>
		/// Copied into comData.mModeG each time Init runs.
		/// </summary>
		bool fModeG;		//標準／等時間
		
		/// <summary>
		/// Sized to pictureBoxGraph, shared through comData.GraphImage, and used as the lock object
		/// by every method that draws or reads it.
		/// </summary>
		private Bitmap graphImage;
		
		//デバッグログ
		private ClassDebugLog dlog;
		
		//グラフ描画用フィールド
		private Rectangle GraphRect;
		/// <summary>
		/// Set by BackGroundDraw to the bottom-left corner of GraphRect, which is the speed-zero
		/// point at the start of the time axis.
		/// </summary>
		private Point CenterPoint;
		
		//共通データ
		private CommonData comData;
		/// <summary>
		/// Cache of the sample indices found by GandSpd_Search, with room for 1024 entries.
		/// SearchGandSpd_Flag marks the cache as filled. ScaleChange, a threshold change and a
		/// direction toggle each clear the flag and the count so that the next search rebuilds it.
		/// </summary>
		private int[] SearchGandSpd = new int[1024];		//1024箇所まで対応
		private string SaveSpeed;
		private bool SearchGandSpd_Flag = false;
		private int SearchGandSpd_Cnt = 0;		//検索条件にあった数
		private bool SpeedCheck = false;
		private bool SaveSpeedCheck = false;
		private Pen guidePen;
		/// <summary>
		/// Unit label and division count for the time axis. ScaleSetup writes type through a ref
		/// parameter and returns sw, and BackGroundDraw reads both.
		/// </summary>
		string type = "s";
		float sw = 1f;
		
		public System.Threading.Thread mReDrawThread;
		
		/// <summary>
		/// Last user range used by ScaleChange, handed to PlayUserCheckG to decide whether a
		/// rescale runs. Init sets both back to -1.
		/// </summary>
		int SaveMinPos = -1 ;
		int SaveMaxPos = -1 ;
		
		/// <summary>
		/// The points actually plotted. This is either the shared list itself or a shorter list of
		/// averages, one for every infCount samples. GraphProtStartPostion is the first index
		/// plotted; -1 tells ForGroundDraw to work it out from the user start position.
		/// </summary>
		List<GrapthData> listGraphData;
		int infCount = 0;
		long totalTime = 0;
		float timeConvert = 0f;						//1秒ごと幅
		int GraphProtStartPostion;
		
		/// <summary>
		/// dlog is created before InitializeComponent. The bitmap is created afterwards because its
		/// size comes from pictureBoxGraph, which is 480x300 in the designer.
		/// </summary>
		public FormGCiew0385(CommonData com)
		{
			comData =com;
			dlog = new ClassDebugLog(this);
			
			InitializeComponent();
			
			dlog.WriteLine("グラフ表示フォームを初期化します");
			dlog.WriteLine("グラフのイメージを生成します");
			comData.GraphImage = graphImage  = new Bitmap(pictureBoxGraph.Width,pictureBoxGraph.Height);
			
			dlog.WriteLine("グラフ表示フォームを初期化します");
			dlog.WriteLine("グラフ背景を描画します");
			// Run before the redraw thread can start, because it sets GraphRect and creates
			// guidePen, which ScaleChange and ForGroundDraw both read.
			BackGroundDraw();
			
			dlog.WriteLine("グラフ用のダミーデータを生成します");
			SaveBox1[0] = SaveBox1[1] = Box1[0] = Box1[1] = "0.00";
			SaveBox2[0] = SaveBox2[1] = Box2[0] = Box2[1] = "0.00";
			SaveBox3[0] = SaveBox3[1] = Box3[0] = Box3[1] = "0.00";
			SaveSpeed = "0";
			
			SaveCheck1[0] = SaveCheck1[1] = Check1[0] = Check1[1] = false;
			SaveCheck2[0] = SaveCheck2[1] = Check2[0] = Check2[1] = false;
			SaveCheck3[0] = SaveCheck3[1] = Check3[0] = Check3[1] = false;
			SaveSpeedCheck = SpeedCheck = false;
		}
		/// <summary>
		/// With true, starts the redraw thread and the button-state timer. With false, stops the
		/// timer and resets the saved search state, aborts the thread and waits for it, clears the
		/// shared data list, and leaves a blank background.
		/// </summary>
		public void Init(bool bEnable)
		{
			this.SaveMinPos = -1;
			this.SaveMaxPos = -1;
			this.type = "s";
			comData.mModeG = fModeG; 	// 102290
			
			if(bEnable) {
				mReDrawThread = new System.Threading.Thread(this.ReDrawThreadFunc);
				mReDrawThread.Start();
				timer1.Start();
			} else {
				timer1.Stop();
				SaveSpeed = "0" ;
				SaveCheck1[0] = SaveCheck1[1] = Check1[0] = Check1[1] = false;
				SaveCheck2[0] = SaveCheck2[1] = Check2[0] = Check2[1] = false;
				SaveCheck3[0] = SaveCheck3[1] = Check3[0] = Check3[1] = false;
				SaveSpeedCheck = SpeedCheck = false;
				// 089270
				if(mReDrawThread != null) {
					// Join waits until the thread has ended. Without it, the list could be cleared
					// while the thread is still reading it.
					mReDrawThread.Abort();
					mReDrawThread.Join();
				}
				ClassGraphDataList.Instance.ClassGraphDataListClear();
				BackGroundDraw();
			}
		}
		
		/// <summary>
		/// Rebuilds listGraphData for the current user range. It exits early when comData is null
		/// or when PlayUserCheckG rejects the last saved range. Any rescale also clears the search
		/// cache, because the search results depend on the range.
		/// </summary>
		private void ScaleChange()
		{
			if(comData == null) { //comData==nullの場合はreturn（リソース再読み込みのため）
				return;
			}
			if(!comData.PlayUserCheckG(SaveMinPos,SaveMaxPos))
				return;
			
			this.SearchGandSpd_Cnt = 0;
			this.SearchGandSpd_Flag = false;
			
			
			int nMin = 0;
			int nMax = 0;
			comData.GetPlayUserPosG(ref nMin,ref nMax);
			SaveMinPos = nMin ;
			SaveMaxPos = nMax;
			
			// ScaleSetup fills totalTime, timeConvert and type through the ref arguments and
			// returns the number of time divisions.
			this.sw = ClassGraphDataList.Instance.ScaleSetup(ref totalTime,ref timeConvert,ref type);
			
			this.infCount = 1;   //1sごとの情報量
			// Tests whether each sample would get less than one pixel. For the 480-pixel bitmap
			// the plot is 355 wide, minus a pen width of 1, giving 354. A range of 1000 gives
			// 0.354 pixels per sample, so the data are averaged in blocks.
			if(1 > (float)((GraphRect.Width-guidePen.Width) / comData.PlayRangeG) ) {
				int CnV1 = 0;
				int CnV2 = 0;
				comData.GetPlayUserPosG(ref CnV1,ref CnV2);
				
				listGraphData = new List<GrapthData>();
				// Truncated, so a range of 1000 gives 1000/354, which becomes 2 samples per point.
				// Any samples left over at the end that do not fill a whole block are not plotted.
				this.infCount = (int)((float)(comData.PlayRangeG) / (GraphRect.Width-guidePen.Width));
				if(infCount <= 0) infCount = 1;
				
				
				int j = 0;
				float avg_FRG = 0;
				float avg_LRG = 0;
				float avg_UDG = 0;
				
				float avg_FRdiff = 0;
				float avg_LRdiff = 0;
				float avg_UDdiff = 0;
				float avg_speed = 0;
				int sumState = 0;
				// Keeps the loop from reading past the end of the shared list when the user end
				// position is beyond its count.
				if(ClassGraphDataList.Instance.ListGraphData.Count < CnV2) //ListGraphData.countオーバーするのを防ぐ
					CnV2 = ClassGraphDataList.Instance.ListGraphData.Count;
				for(int i=CnV1; i<CnV2; ++i) {
					GrapthData data = ClassGraphDataList.Instance.ListGraphData[i];
					
					avg_FRG += data.flFRG;
					avg_LRG += data.flLRG;
					avg_UDG += data.flUDG;
					
					avg_FRdiff += data.flFRdiffG;
					avg_LRdiff += data.flLRdiffG;
					avg_UDdiff += data.flUDdiffG;
					avg_speed += data.uSpeed;
					sumState += data.state; //20080324
					
					j++;
					if(j >= infCount) {
						GrapthData avedata = new GrapthData();
						avedata.flFRG = avg_FRG / infCount;
						avedata.flLRG = avg_LRG / infCount;
						avedata.flUDG = avg_UDG / infCount;
						avedata.uSpeed = avg_speed / infCount;
						
						avedata.flFRdiffG = avg_FRdiff / infCount;
						avedata.flLRdiffG = avg_LRdiff / infCount;
						avedata.flUDdiffG = avg_UDdiff / infCount;
						
						// An averaged point is marked valid (state 3) only when its states add up
						// to infCount*3. With infCount 2, two samples of state 3 give 6 and pass,
						// while a block containing any state-0 sample gets state 0.
						if(infCount*3 != sumState)
							avedata.state = 0;
						else
							avedata.state = 3; 
						
						avg_FRG = avg_LRG = avg_UDG = 0;
						avg_FRdiff = avg_LRdiff = avg_UDdiff = 0;
						avg_speed = 0;
						
						sumState=0;
						j = 0;
						
						listGraphData.Add(avedata);
					}
				}
				// The averaged list already starts at the user start position, so plotting begins
				// at its first element.
				this.GraphProtStartPostion = 0;
			} else {
				listGraphData = ClassGraphDataList.Instance.ListGraphData;
				// Here infCount is 1, and ForGroundDraw turns -1 into nMinG, so plotting starts at
				// the user start sample in the shared list.
				GraphProtStartPostion = -1;
			}
		}
		
		/// <summary>
		/// グラフ背景を描画します．
		/// </summary>
		private void BackGroundDraw()
		{
			// The bitmap is cleared to black here, so this must run before ForGroundDraw whenever
			// both are redrawn.
			Graphics g = null;
			// graphImage is locked while it is drawn, because the redraw thread and the UI thread
			// both draw on it and the Paint handler reads it under the same lock.
			lock(graphImage) try {
				g = Graphics.FromImage(graphImage);
				//背景を黒に塗りつぶす
				g.Clear(Color.Black);
				
				// グラフ描画領域を設定します．
				//--- START VER1.1.23 変更 ---
				GraphRect.X = 60;		//102290
				// With a 480x300 bitmap this gives a plot from x 60 to 415 and from y 10 to 260.
				// The margins leave room for the speed labels on the left and the time labels
				// below.
				GraphRect.Y = 10;
				GraphRect.Height = graphImage.Height - 50;
				GraphRect.Width = graphImage.Width - 125;
				//--- END VER1.1.23 変更 ---
				
				//--- START VER1.1.23 追加 --- 096870
				//グラフ目盛描画
				int nMMCnt = 8;	//小目盛り個数
				// 250/8 is 31 in integer division, so the top grid line lands at 248 pixels above
				// the bottom rather than exactly at GraphRect.Y.
				int nTick = GraphRect.Height/nMMCnt;
				Pen TickPen = new Pen(Color.Gray,0.1f);
				TickPen.DashStyle = DashStyle.Dot;
				Font font = new Font("ＭＳ ゴシック",10);
				for(int i=0; i<nMMCnt+1; ++i) {
				    Point p0=new Point(GraphRect.X,GraphRect.Bottom-nTick*i);
				    Point p1=new Point(GraphRect.Right,GraphRect.Bottom-nTick*i);
				    g.DrawLine(TickPen,p0,p1);
				    // Labels 0 to 160 km/h in steps of 20, one per grid line. The x position 60
				    // minus 6 times the 10-point font size gives 0, so labels start at the left
				    // edge.
				    g.DrawString(string.Format("{0}㎞/h",i*20),font,Brushes.GreenYellow,
				                 p0.X*1f-6*1f*font.Size, p1.Y*1f-font.Size/2f);
				}
				
				//目盛時間表現描画
				uint distMinV = 0,distMaxV = 0;
				comData.PlayMinPosOffset(PlayTimeMin.USER_START, ref distMinV);
				comData.PlayMaxPosOffset(PlayTimeMax.USER_END, ref distMaxV);
				
				// The integer part of sw is the number of whole divisions and the fraction becomes
				// a shorter last part. With sw 4.5 and width 355: the first interval is 78.9,
				// subDiv is 39, and the interval becomes 316/4, which is 79. Lines fall at x 139,
				// 218, 297 and 376, leaving 39 pixels up to the right edge.
				if(sw>0) {
					int num = (int)sw;
					float div = sw-num;
					float interval = (float)(GraphRect.Width/(float)sw);
					int subDiv = (int)(interval*div);
					interval = (float)((float)(GraphRect.Width-subDiv)/((int)sw));
					
					float nowPos = 0;
					float nowTime = (int)(distMinV-comData.mTrigerT);
					nowTime += (timeConvert/sw);
					
					if (timeConvert != 0f) {//ZeroDevide例外回避
						//--- 161270 ここから ---
						for(int i=0; i<num; ++i){
							nowPos = GraphRect.X+interval*(i+1);
							// The last line is unlabelled only when sw is a whole number. In that
							// case it coincides with the right edge, where the end value is drawn
							// separately below.
							if(i+1 != num || div != 0) {
								if(comData.mRecFlag) {
									float time = ((float)(i+1) * (float)(timeConvert / sw));
									// Rounded to one decimal, so 2.25 becomes 2.3.
									float RoundTime = (float)(Math.Floor(time*10f+0.5f)/10f);
									g.DrawString(string.Format("{0}",RoundTime),font,Brushes.Honeydew,nowPos-(int)(font.Size/2f),GraphRect.Bottom+10);
								} else {
									g.DrawString(string.Format("{0}",nowTime),font,Brushes.Honeydew,nowPos-(int)(font.Size/2f),GraphRect.Bottom+10);
									nowTime += (timeConvert/sw);
									// Truncated to two decimals. When the label passes
									// mTrigerE-mTrigerT plus one step, it restarts from
									// mTrigerS-mTrigerT.
									nowTime = (float)Math.Floor((float)(int)(nowTime*100))/100f; //切り捨て
									
									
									//--- START VER1.1.25 追加 ---
									//VER1.1.25で見つかっていなかった項目の修正
									if(nowTime >= (int)(comData.mTrigerE-comData.mTrigerT)+(timeConvert/sw)) {
										nowTime = (int)(comData.mTrigerS-comData.mTrigerT);
										nowTime += (timeConvert/sw);
									}
									//--- END VER1.1.25 追加 ---
								}
							}
							g.DrawLine(TickPen,new PointF(nowPos,GraphRect.Y),new PointF(nowPos,GraphRect.Bottom));
						}
					}
				}
				//--- 161270 ここまで ---
				//右下座標表示
				if(comData.mRecFlag) {
					// The two end labels are drawn one row below the tick labels. In recording
					// mode they show 0 and the rounded total with its unit; otherwise they show
					// the offsets of the user start and end.
					g.DrawString(string.Format("{0}",0),font,Brushes.Honeydew,GraphRect.X-(int)(font.Size/2f),GraphRect.Bottom+20);
					float roundValue = (float)(Math.Floor(timeConvert*10f+0.5)/10);
					g.DrawString(string.Format("{0}[{1}]",roundValue,type),font,Brushes.Honeydew,GraphRect.Right,GraphRect.Bottom+20);
				} else {
					g.DrawString(string.Format("{0}",(int)(distMinV-comData.mTrigerT)),font,Brushes.Honeydew,GraphRect.X-(int)(font.Size/2f),GraphRect.Bottom+20);
					g.DrawString(string.Format("{0}[{1}]",(int)(distMaxV-comData.mTrigerT),"s"),font,Brushes.Honeydew,GraphRect.Right,GraphRect.Bottom+20);
				}
				
				Pen wPen = new Pen(Brushes.White,1f);
				g.DrawLine(wPen,new Point(GraphRect.X,GraphRect.Bottom),new Point(GraphRect.Right,GraphRect.Bottom));
				
				CenterPoint.X = GraphRect.X;
				CenterPoint.Y = GraphRect.Bottom;
				//--- END VER1.1.23 追加 ---
				
				guidePen = new Pen(Color.White,1.0f);
				g.DrawLine(guidePen,
				           new Point(GraphRect.X,GraphRect.Y),
				           new Point(GraphRect.X,GraphRect.Bottom));
				g.DrawLine(guidePen,
				           new Point(GraphRect.X,GraphRect.Bottom),
				           new Point(GraphRect.Right,GraphRect.Bottom));
				// Any exception in drawing is swallowed, and the finally block still releases the
				// Graphics object.
				font.Dispose();
			} catch {
				
			} finally {
				if(g != null) g.Dispose();
			}
		}
		
		/// <summary>
		/// グラフの前景を描画します．
		/// </summary>
		private void ForGroundDraw()
		{
			//座標系選択用定義
			int thisIndex = GraphRect.Bottom;
			
			//--- START VER1.1.23 追加 ---
			int nMin = 0;
			// The play and user positions fetched here are not used in the drawing below; only the
			// G range affects the plot.
			int nMax = 0;
			comData.GetPlayPosition(ref nMin,ref nMax);
			
			int nUserMinStateV = 0;
			int nUserMaxStateV = 0;
			comData.GetPlayUserPos(ref nUserMinStateV,ref nUserMaxStateV);
			
			//--- END VER1.1.23 追加 ---
			
			int nMinG = 0;
			int nMaxG = 0;
			comData.GetPlayUserPosG(ref nMinG,ref nMaxG);
			
			Graphics g = null;
			// Drawn under the same lock as BackGroundDraw and the Paint handler.
			lock(graphImage) try {
				//--- START VER1.1.25 追加 ---
				if(listGraphData == null || listGraphData.Count == 0) {
					return;
				}
				//--- END VER1.1.25 追加 ---
				
				PointF spdPoint_pre = new PointF(0f,0f);
				
				// The same 250/8 = 31-pixel step as the background grid.
				int distGridY = (GraphRect.Height)/8;			//目盛幅	(1.1.23 100410 変更)
				float posX = GraphRect.X+guidePen.Width;				//初期Ｘ座標
				PointF featurePoint = new PointF(posX,0);		//指定Ｘ座標
				
				int dispCounter = 0;
				g = Graphics.FromImage(graphImage);
				if(GraphProtStartPostion==-1) {
					// Only reached after ScaleChange has set -1, where infCount is 1, so this is
					// the index of the user start sample.
					GraphProtStartPostion = nMinG / infCount;
				}
	
				Pen gold = new Pen(Brushes.Gold);
				for(int i=GraphProtStartPostion; i<listGraphData.Count; ++i) {
					// Plots at most PlayRangeG+1 points from the start index, even if the list is
					// longer.
					if(i > GraphProtStartPostion + comData.PlayRangeG)
						break;
					
					// Clamped so that rounding in the step below cannot push points past the right
					// axis.
					if(posX >= GraphRect.Right-guidePen.Width) {
						posX = GraphRect.Right-guidePen.Width;				//超えないように判定
					}
					
					featurePoint.X = posX;				//表示Ｘ座標更新
					
					//各座標系座標を生成
					GrapthData data = listGraphData[i];
					if(data.state == 3) {
						// 120/6 is 20 in integer arithmetic, so one grid step stands for 20 km/h,
						// matching the labels. A speed of 60 is 3 steps, 93 pixels above the
						// bottom.
						featurePoint.Y = thisIndex-data.uSpeed/(120/6)*distGridY;
						// The first plotted point pairs with itself, so no segment reaches back to
						// the left edge.
						if(i==GraphProtStartPostion){
							spdPoint_pre=featurePoint;
						}
						if(spdPoint_pre.X!=0 && spdPoint_pre.Y!=0) {
							g.DrawLine(gold,featurePoint,spdPoint_pre);
						}
						spdPoint_pre=featurePoint;	
					} else {
						// (0,0) acts as "no previous point", so the line breaks across invalid
						// samples and restarts at the next valid one.
						spdPoint_pre.X = 0;
						spdPoint_pre.Y = 0;
					}
					
					// The cursor is drawn at the point whose position equals the play offset
					// scaled by infCount. For example, PlayIndexG 250, nMinG 50 and infCount 2 put
					// it at the 100th plotted point.
					if(dispCounter==(comData.PlayIndexG-nMinG) / infCount) { //102270
						Pen gray  =  new Pen(Brushes.Pink);
						
						//102270--- START ---
						g.DrawLine(gray,new PointF(featurePoint.X,GraphRect.Y),new PointF(featurePoint.X,GraphRect.Bottom-guidePen.Width));
						//102270--- END ---
					}
					
					// Steps by the plot width divided by the number of plotted points.
					posX += GraphRect.Width/((float)comData.PlayRangeG/(float)infCount);
					dispCounter++;
				}
				gold.Dispose();
				// When the loop ends exactly at the cursor's position, the cursor is past the last
				// point and is drawn on the right edge.
				if(dispCounter==(comData.PlayIndexG-nMinG) / infCount) { //102270
					Pen gray  =  new Pen(Brushes.Pink);
					//102270--- START ---
					g.DrawLine(gray,new PointF((float)(GraphRect.Right),(float)(GraphRect.Y)),new
					           PointF((float)(GraphRect.Right),(float)(GraphRect.Bottom - guidePen.Width)));
					//102270--- END ---
				}
			} catch {
				
			} finally {
				if(g != null) g.Dispose();
			}
		}
		
		/// <summary>
		/// Fills the SearchGandSpd cache by scanning from the first sample up to nMaxG. It records
		/// an index where the speed flag and at least one power flag have become set together. Any
		/// flag that drops clears the pending state, so each run is recorded once. The method
		/// always returns true.
		/// </summary>
		private bool GandSpd_Search(SearchEvent ev)
		{
			bool isData = false;
			
			SaveSpeed = textBox4.Text;
			SaveSpeedCheck = SpeedCheck;
			SavefSearchMethod = fSearchMethod;
			
			List<GrapthData> listGraphData = ClassGraphDataList.Instance.ListGraphData;
			
			//検索結果が桁検索か速度検索かのフラグが入る変数．
			bool hanFRPower = false;
			bool hanLRPower = false;
			bool hanUDPower = false;
			bool flagNext = false;	//instrPedal
			bool flagNext2 = false;	//brake
			bool flagNext3 = false;	//avs
			bool flagNext4 = false;	//spd
			
			int findPosition = comData.PlayIndex;
			
			Byte search = 0;
			Byte kanriFlag = 0;
			
			// search holds only FlagSpeed, so the scanning block below runs only if that flag
			// value also covers other bits in the mask test.
			search = (Byte)(search | CheckBoxList.FlagSpeed);
			if(search == 0) {
				return true;
			}
			this.SearchGandSpd_Flag = true;	//検索処理実施判定true
			
			//1.1.22 切り替え用 ここから(149410) 1.1.23 ここから
			int nMinG = 0;
			int nMaxG = 0;
			comData.GetPlayUserPosG(ref nMinG,ref nMaxG);
			//1.1.22 切り替え用 ここまで(149410) 1.1.23 ここまで
			try {
				// Reading past the end of the list throws; the catch logs it and leaves whatever
				// was found.
				for(int i = 0 ; i < nMaxG ; ++i) {
					GrapthData data = listGraphData[i];
					
					//ソースの中検索処理抜粋
					kanriFlag = DataComparison(data);
					
					if(((search & CheckBoxList.FlagSpeed) == CheckBoxList.FlagSpeed) && ((search & (~CheckBoxList.FlagSpeed)) != 0) ) {
						if(flagNext4 == false && ((kanriFlag & CheckBoxList.FlagSpeed) == CheckBoxList.FlagSpeed)) {
							isData = true;
							flagNext4 = true;
						}
						if(flagNext == false && ((search & CheckBoxList.FlagPowerFR) == CheckBoxList.FlagPowerFR) && ((kanriFlag & CheckBoxList.FlagPowerFR) == CheckBoxList.FlagPowerFR) ) {
							hanFRPower = true;
							flagNext = true;
						}
						if(flagNext2 == false && ((search & CheckBoxList.FlagPowerLR) == CheckBoxList.FlagPowerLR ) && ((kanriFlag & CheckBoxList.FlagPowerLR) == CheckBoxList.FlagPowerLR) ) {
							hanLRPower = true;
							flagNext2 = true;
						}
						if(flagNext3 == false && ((search & CheckBoxList.FlagPowerUD) == CheckBoxList.FlagPowerUD ) && ((kanriFlag & CheckBoxList.FlagPowerUD) == CheckBoxList.FlagPowerUD) ) {
							hanUDPower = true;
							flagNext3 = true;
						}
						
						// 000121
						if(isData) {
							if(hanFRPower || hanLRPower || hanUDPower) {
								// The array holds 1024 entries. An overflow throws and is caught
								// by the handler below.
								this.SearchGandSpd[this.SearchGandSpd_Cnt++] = i;
								hanUDPower = hanLRPower = hanFRPower = isData = false;
							}
						}
						
						if((kanriFlag & CheckBoxList.FlagSpeed) == 0) {
							flagNext4 = false;
							isData = false;
							flagNext3 = flagNext2 = flagNext = false;
							hanFRPower = hanLRPower = hanUDPower = false;
						}
						
						if((kanriFlag & CheckBoxList.FlagPowerFR) == 0) {
							flagNext = false;
							flagNext4 = false;
							isData = false;
							hanFRPower = false;
						}
						if((kanriFlag & CheckBoxList.FlagPowerLR) == 0) {
							flagNext2 = false;
							flagNext4 = false;
							isData = false;
							hanLRPower = false;
						}
						if((kanriFlag & CheckBoxList.FlagPowerUD) == 0) {
							flagNext3 = false;
							flagNext4 = false;
							isData = false;
							hanUDPower = false;
						}
					}
				}
			} catch {
				dlog.WriteLine("GPS画面検索中にエラー発生しました。");
			}
			return true;
		}
		
		/// <summary>
		/// Steps one sample at a time from PlayIndexG in the requested direction until it finds a
		/// sample where the threshold condition changes from not met to met. On a hit it moves
		/// playback there through PlayIndexExG; otherwise it shows a notice. The criteria are
		/// snapshotted first, so Undo returns to what was used for this search.
		/// </summary>
		private bool Search(SearchEvent ev) {
			SaveSpeed = textBox4.Text;
			SaveSpeedCheck = SpeedCheck;
			SavefSearchMethod = fSearchMethod;
			
			SaveBox1[1] = Box1[1];
			SaveBox2[1] = Box2[1];
			SaveBox3[1] = Box3[1];
			SaveCheck1[1] = Check1[1];
			SaveCheck2[1] = Check2[1];
			SaveCheck3[1] = Check3[1];
			
			SaveBox1[0] = Box1[0];
			SaveBox2[0] = Box2[0];
			SaveBox3[0] = Box3[0];
			SaveCheck1[0] = Check1[0];
			SaveCheck2[0] = Check2[0];
			SaveCheck3[0] = Check3[0];
			
			List<GrapthData> listGraphData = ClassGraphDataList.Instance.ListGraphData;
			bool result = false;
			
			int numIndex = comData.PlayIndexG;
			
			Byte search = 0;
			Byte kanriFlag = 0;
			Byte kanriFlag2 = 0;
			search = (Byte)(search | CheckBoxList.FlagSpeed);
			if(search == 0) {
				return true;		// 1.1.22 
			}
			
			Byte aspirateData = 0;
			GrapthData data;
			int startIndex = numIndex;
			
			int nMinG = 0;
			int nMaxG = 0;
			comData.GetPlayUserPosG(ref nMinG,ref nMaxG);
			try {
				for(;;) {
					data = listGraphData[numIndex];
					kanriFlag2 = DataComparison(data);
					// A start position above the end position means the user range wraps past the
					// end of the list. The index then wraps around the list, and the search stops
					// when it enters the gap between nMaxG and nMinG.
					if(nMinG > nMaxG) {
						if(ev == SearchEvent.back) {
							numIndex--;
						
							//巻き戻し判定
							if( numIndex < 0 ) {
								numIndex = ClassGraphDataList.Instance.ListGraphData.Count - 1;	//1.1.20 ListGraphData.Count - 1に修正
							}
							if((numIndex < nMinG) && (numIndex > nMaxG))
								break;
						}
						else {
							numIndex++;
						
							//巻き戻し判定
							if(numIndex >= ClassGraphDataList.Instance.ListGraphData.Count) {
								numIndex = 0;
							}
							if((numIndex < nMinG) && (numIndex > nMaxG))
								break;
						}
					}
					else {
						// In a normal range the search stops at the range bounds or the list
						// bounds without wrapping.
						if(ev == SearchEvent.back){
							numIndex--;
							
							//巻き戻し判定
							if( numIndex < 0 ) {
								break;
							}
							if(numIndex < nMinG) {
								break;
							}
						}
						else {
							numIndex++;
							
							//巻き戻し判定
							if(numIndex >= ClassGraphDataList.Instance.ListGraphData.Count) {
								break;
							}
							if(numIndex > nMaxG)
								break;
						}
					}
					data = listGraphData[numIndex];
					aspirateData = DataComparison(data);
					// kanriFlag2 holds the flag of the sample before the step. The swap arranges
					// things so that in either direction kanriFlag2 is the lower index and
					// kanriFlag is the higher one. A match therefore always means "failed, then
					// met" in time order.
					if(ev == SearchEvent.back) {
						kanriFlag = aspirateData;
						aspirateData = kanriFlag2;
						kanriFlag2 = kanriFlag;
						kanriFlag = aspirateData;
					}
					else {
						kanriFlag = aspirateData;
					}
					bool match = false;
					
					//検索比較用データと今見ているデータの比較・フラグ付
					if(((search & CheckBoxList.FlagSpeed) == CheckBoxList.FlagSpeed) && ((search & (~CheckBoxList.FlagSpeed)) != 0) ) {
						if(this.SearchGandSpd_Flag == false) {
							this.GandSpd_Search(ev);
						}
						for(int i = 0 ; i < this.SearchGandSpd_Cnt ; ++i) {
							if(ev == SearchEvent.back) {
								// Searching backwards, the pair under test is numIndex and
								// numIndex+1, so the cached index is compared one ahead.
								if(numIndex+1 == this.SearchGandSpd[i]) {
									match = true;
								}
							} else {
								if(numIndex == this.SearchGandSpd[i]) {
									match = true;
								}
							}
						}
					} else if(((search & CheckBoxList.FlagSpeed) == CheckBoxList.FlagSpeed) && ((search & (~CheckBoxList.FlagSpeed)) == 0)) {
						// For example, with threshold 40 in the at-or-above mode, the speeds 35
						// then 42 match at the 42 sample.
						if(((kanriFlag2 & CheckBoxList.FlagSpeed) == 0) && ((kanriFlag & CheckBoxList.FlagSpeed) == CheckBoxList.FlagSpeed)) {
							match = true;
						}
						
					} else if(((search & CheckBoxList.FlagSpeed) == 0) && ((search & (~CheckBoxList.FlagSpeed)) != 0) ) {
						if(((search & CheckBoxList.FlagPowerFR) == CheckBoxList.FlagPowerFR) && ((kanriFlag2 & CheckBoxList.FlagPowerFR) == 0) && ((kanriFlag & CheckBoxList.FlagPowerFR) == CheckBoxList.FlagPowerFR)) {
							match = true;
						}
						
						if(((search & CheckBoxList.FlagPowerLR) == CheckBoxList.FlagPowerLR) && ((kanriFlag2 & CheckBoxList.FlagPowerLR) == 0) && ((kanriFlag & CheckBoxList.FlagPowerLR) == CheckBoxList.FlagPowerLR)) {
							match = true;
						}

						if(((search & CheckBoxList.FlagPowerUD) == CheckBoxList.FlagPowerUD) && ((kanriFlag2 & CheckBoxList.FlagPowerUD) == 0) && ((kanriFlag & CheckBoxList.FlagPowerUD) == CheckBoxList.FlagPowerUD)) {
							match = true;
						}
						
					}
					if(ev == SearchEvent.back){
						if(match == true) {
							// The backward hit moves to the later sample of the pair, which is the
							// crossing point. A pair just behind the start is skipped, so pressing
							// back while standing on a crossing moves to an earlier one instead of
							// staying put.
							if(numIndex != startIndex - 1) {
								result = true;
								numIndex++;
								break;
							}
						}
					} else if(ev == SearchEvent.next) {
						if(match == true) {
							result = true;
							break;
						}
					}
				}
				if(result) {
					comData.PlayIndexExG = numIndex;
				}
				else {
					// A modal notice with its buttons hidden; the search returns false after it
					// closes.
					DriveRecorderViewer.Forms.FormRecConfAtten stOut = new DriveRecorderViewer.Forms.FormRecConfAtten();
					stOut.FormBorderStyle = FormBorderStyle.FixedToolWindow;
					stOut.StartPosition = FormStartPosition.CenterParent;
					stOut.Size = new Size(240,90);
					stOut.Text = "警告";
					stOut.label1.Text = "検索条件に一致しませんでした。";
					stOut.TimerOn = true;
					stOut.buttonOk.Hide();
					stOut.buttonCancel.Hide();
					stOut.ShowDialog();
				}
			} catch {
				dlog.WriteLine("GPS画面検索中にエラー発生しました。");
			}
			return result;
		}
		
		//検索条件と今見ているデータの比較用
		private byte DataComparison(GrapthData data) {
			Byte search = 0;
			if(SavefSearchMethod) {
				if(data.uSpeed >= Convert.ToDouble(textBox4.Text)) {
					search = (byte)(search | CheckBoxList.FlagSpeed);
				}
			} else {
				if(data.uSpeed < Convert.ToDouble(textBox4.Text)) {
					search = (Byte)(search | CheckBoxList.FlagSpeed);
				}
			}
			return search;
		}
		
		void buttonSearchReverse_Click(object sender, EventArgs e)
		{
			dlog.WriteLine("<検索ボタンが押下されました");
			dlog.WriteLine("検索条件を記録します");
			this.Search(SearchEvent.back);
		}
		
		void buttonSearchForword_Click(object sender, EventArgs e)
		{
			dlog.WriteLine("検索ボタン>が押下されました");
			dlog.WriteLine("検索条件を記録します");
			Search(SearchEvent.next);
		}
		
		/// <summary>
		/// Restores the threshold, the direction and the Box and Check pairs from the last search
		/// snapshot. The direction goes through buttonUpperLower_ClickFunc so that the button and
		/// arrow labels follow it.
		/// </summary>
		void buttonUndo_Click(object sender, EventArgs e)
		{
			dlog.WriteLine("検索条件をやり直します");
			textBox4.Text = SaveSpeed;
			Box1[1] = SaveBox1[1];
			Box2[1] = SaveBox2[1];
			Box3[1] = SaveBox3[1];
			
			Box1[0] = SaveBox1[0];
			Box2[0] = SaveBox2[0];
			Box3[0] = SaveBox3[0];
			
			Check1[0] = SaveCheck1[0];
			Check2[0] = SaveCheck2[0];
			Check3[0] = SaveCheck3[0];
			
			Check1[1] = SaveCheck1[1];
			Check2[1] = SaveCheck2[1];
			Check3[1] = SaveCheck3[1];
			
			buttonUpperLower_ClickFunc(SavefSearchMethod);
		}
		
		/// <summary>
		/// Hides the form instead of closing it and then tells the owner through dialogEvent, if
		/// one is set.
		/// </summary>
		void buttonExit_Click(object sender, EventArgs e)
		{
			dlog.WriteLine("終了ボタンが押下されました");
			dlog.WriteLine("ダイアログを非表示にします");
			this.Hide();
			
			dlog.WriteLine("ダイアログのイベントをオーナーへ通知します");
			if( this.dialogEvent != null ) {
				this.dialogEvent();
			}
		}

		GraphDialogEventHandler dialogEvent = null;
		/// <summary>
		/// 終了を通知するイベントのデリゲートのプロパティです．
		/// </summary>
		public GraphDialogEventHandler DialogEvent {
			// Write-only; the owner sets the handler and it is invoked when the form is hidden.
			set { this.dialogEvent = value; }
		}

		void pictureBoxGraph_Paint(object sender, PaintEventArgs e)
		{
			if(this.graphImage != null) {
				// The same lock as the drawers, so the picture box never copies a half-drawn
				// bitmap.
				lock(this.graphImage) {
					e.Graphics.DrawImage(this.graphImage,0,0);
				}
			}
		}
		
		void FormGCiew_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A user close is turned into a hide, so the instance, its bitmap and its thread
			// survive for reuse. Other close reasons close the form normally.
			if(e.CloseReason == CloseReason.UserClosing) {
				dlog.WriteLine("Close()をキャンセルします");
				e.Cancel = true;
				dlog.WriteLine("ダイアログを非表示にします");
				this.Hide();
				
				dlog.WriteLine("ダイアログのイベントをオーナーへ通知します");
				if( this.dialogEvent != null ) {
					this.dialogEvent();
				}
			}
			dlog.WriteLine("ダイアログを閉じます");
		}
		
		/// <summary>
		/// Redraws whenever the form is shown, since the data may have changed while it was hidden.
		/// The background goes first because it clears the bitmap.
		/// </summary>
		void FormGCiew_VisibleChanged(object sender, EventArgs e)
		{
			if(this.Visible) {
				dlog.WriteLine("グラフ背景を描画します");
				this.BackGroundDraw();
				dlog.WriteLine("グラフ前景を描画します");
				this.ForGroundDraw();
				dlog.WriteLine("ピクチャボックスを再描画します");
				this.pictureBoxGraph.Invalidate();
			}
		}
		
		void checkBoxFRDraw_CheckedChanged(object sender, EventArgs e)
		{
			if(this.Visible) {
				dlog.WriteLine("グラフ背景を描画します");
				this.BackGroundDraw();
				dlog.WriteLine("グラフ前景を描画します");
				this.ForGroundDraw();
				dlog.WriteLine("ピクチャボックスを再描画します");
				this.pictureBoxGraph.Invalidate();
			}
		}
		
		void checkBoxLRDraw_CheckedChanged(object sender, EventArgs e)
		{
			if(this.Visible) {
				dlog.WriteLine("グラフ背景を描画します");
				this.BackGroundDraw();
				dlog.WriteLine("グラフ前景を描画します");
				this.ForGroundDraw();
				dlog.WriteLine("ピクチャボックスを再描画します");
				this.pictureBoxGraph.Invalidate();
			}
		}
		
		void checkBoxUDDraw_CheckedChanged(object sender, EventArgs e)
		{
			if(this.Visible) {
				dlog.WriteLine("グラフ背景を描画します");
				this.BackGroundDraw();
				dlog.WriteLine("グラフ前景を描画します");
				this.ForGroundDraw();
				dlog.WriteLine("ピクチャボックスを再描画します");
				this.pictureBoxGraph.Invalidate();
			}
		}
		
		void checkBoxSpeedDraw_CheckedChanged(object sender, EventArgs e)
		{
			if(this.Visible) {
				dlog.WriteLine("グラフ背景を描画します");
				this.BackGroundDraw();
				dlog.WriteLine("グラフ前景を描画します");
				this.ForGroundDraw();
				dlog.WriteLine("ピクチャボックスを再描画します");
				this.pictureBoxGraph.Invalidate();
			}
		}
		
		/// <summary>
		/// Sets the direction and its labels: "以上" with ▲ means at or above, and "以下" with ▼ means
		/// below.
		/// </summary>
		private void buttonUpperLower_ClickFunc(bool flag) {
			if(flag) {
				buttonUpperLower.Text = "以上";
				labelUP.Text = "▲";
				labelDOWN.Text = "▽";
			} else {
				buttonUpperLower.Text = "以下";
				labelUP.Text = "△";
				labelDOWN.Text = "▼";
			}
			fSearchMethod = flag;
		}
		void buttonUpperLower_Click(object sender, EventArgs e)
		{
			if(fSearchMethod) {
				buttonUpperLower_ClickFunc(false);
			} else {
				buttonUpperLower_ClickFunc(true);
			}
			
			// The cached GandSpd matches depend on the direction, so they are dropped.
			this.SearchGandSpd_Cnt = 0;
			this.SearchGandSpd_Flag = false;
		}

		private void ReDrawThreadFunc(Object data)
		{
			// Both start at -1, so the first check after the settings are ready always redraws.
			int prestate = -1;
			int preRange = -1;
			comData.mGraphRedrawFlag = false;
			while(true) {
				System.Threading.Thread.Sleep(100);
				
				if(comData.ReadSettingGraphComp) {
					// Skips the redraw when the play position and range are unchanged and no
					// redraw was requested through mGraphRedrawFlag.
					if(prestate == comData.Normal2GOffset(comData.PlayIndex) && preRange == comData.PlayRangeG) {
						if(!comData.mGraphRedrawFlag) {
							continue;
						}
					}
					// ScaleChange runs outside the try, so an exception there is not caught by the
					// handler below.
					ScaleChange();
					prestate = comData.Normal2GOffset(comData.PlayIndex);
					comData.mGraphRedrawFlag = false;
					preRange = comData.PlayRangeG;
					try{
						BackGroundDraw();
						ForGroundDraw();
						pictureBoxGraph.Invalidate();
					} catch (Exception ex) {
						// Rethrowing would end the program from this thread; the error goes to the log.
						System.Diagnostics.Debug.WriteLine(ex.ToString());
					}
				}
			}
		}
		
		void FormGCiew_Load(object sender, EventArgs e)
		{
			dlog.WriteLine("グラフフォームの位置決め");
			// The saved position is applied only when its X is above -10000; otherwise the default
			// position stays.
			if(Properties.Settings.Default.FormGciewPos.X > -10000)
				this.Location = Properties.Settings.Default.FormGciewPos;
		}
		/// <summary>
		/// Called on every timer tick. It disables the reverse button at the range start and the
		/// forward button at the range end. Undo is enabled only when the threshold text or the
		/// direction differs from the last search snapshot.
		/// </summary>
		private void unDoCheck() {
			int nMinG = 0;
			int nMaxG = 0;
			comData.GetPlayUserPosG(ref nMinG,ref nMaxG);
			int current = comData.Normal2GOffset(comData.PlayIndex);
			if(current == nMinG) {
				buttonSearchReverse.Enabled = false;
			} else {
				buttonSearchReverse.Enabled = true;
			}
			if(current == nMaxG) {
				buttonSearchForword.Enabled = false;
			} else {
				buttonSearchForword.Enabled = true;
			}
			if(textBox4.Text.CompareTo(SaveSpeed) == 0 && SavefSearchMethod == fSearchMethod) { //1.1.20修正 &&の記号に注意
				buttonUndo.Enabled = false;
			} else {
				buttonUndo.Enabled = true;
			}
		}
		//1.1.23 追加開始
		void textBox4_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Despite its name, convError is true when parsing succeeds.
			bool convError = true;
			try {
				int dummy = int.Parse(textBox4.Text);
			} catch {
				convError = false;
			}
			if(convError == false) {
				System.Windows.Forms.MessageBox.Show("値を入力してください","値の入力");
				e.Cancel = true;
				// Undo returns the box to its previous text, and ClearUndo stops a second Undo
				// from bringing the rejected text back.
				textBox4.Undo();
				textBox4.ClearUndo();
				textBox4.SelectAll();
				return;
			}
			int tmp = int.Parse(textBox4.Text);
			// 0 to 160 matches the top label of the speed axis (8 steps of 20). Together with
			// MaxLength 3 and digits-only input, this keeps the value in the graph's scale.
			if(tmp < 0 || tmp > 160) {
				System.Windows.Forms.MessageBox.Show("0～160の値を入力してください","値の入力");
				e.Cancel = true;
				textBox4.Undo();
				textBox4.ClearUndo();
				textBox4.SelectAll();
				return;
			}
			
			// A new threshold makes the cached matches stale.
			this.SearchGandSpd_Cnt = 0;
			this.SearchGandSpd_Flag = false;
		}
		void textBox4_Click(object sender, EventArgs e)
		{
			textBox4.SelectAll();
		}
		//1.1.23 追加終了
		
		void timer1_Tick(object sender, EventArgs e)
		{
			// The designer sets no Interval, so the WinForms default of 100 ms applies.
			unDoCheck();
		}

	}
}
