/*
 * Builds, on a background thread, a list of per-sample graph records from a recording's G chunks
 * and matching GPS chunks. Raw accelerometer bytes become G values and the GPS speed becomes km/h.
 * CreateGraphDataStart hands a CommonData to the worker, which keeps it for ScaleSetup. The worker
 * appends one record per G chunk and sets gEnable only when the loop completes without
 * cancellation. Cancelling sets gCancel, joins the worker and then clears the list, and Instance
 * lazily creates one shared object.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace DriveRecorderViewer
{
//GクラスのリストをListで作る。
    public struct GrapthData
    {
        public float flFRG;			//前後の加速度
        public float flLRG;			//左右の加速度
        public float flUDG;			//上下の加速度
        public int state;       //速度の取得モード
        public float uSpeed;     //速度
        public float flFRdiffG;			//前後の加速度の増分
        public float flLRdiffG;			//左右の加速度の増分
        public float flUDdiffG;			//上下の加速度の増分
    }
    
    public class ClassGraphDataList    //グラフ情報の処理メソッド
    {
        /// <summary>
        /// The field is volatile so that a thread reading it outside the lock in Instance sees the
        /// reference assigned inside the lock.
        /// </summary>
        private static volatile ClassGraphDataList instance;
        private static object syncRoot = new Object();
        private CommonData comData;
        private bool gEnable;
        /// <summary>
        /// Counts the chunks the worker has processed. It selects the GPS chunk paired with each G
        /// chunk, marks the first record, and is reported as decode progress.
        /// </summary>
        private int index;
        /// <summary>
        /// Checked by the worker once per chunk, before that chunk is read.
        /// </summary>
        private Boolean gCancel;
        private System.Threading.Thread mThread = null;        //スレッド
        private List<GrapthData> listGraphData; //Gクラスのリスト
        public ClassGraphDataList()
        {
            listGraphData = new List<GrapthData>();
        }
        //Gクラスのリストの初期化
        public void ClassGraphDataListClear()
        {
            if (this.listGraphData != null)
            {
                listGraphData.Clear();
            }
            this.gEnable = false;
            this.index = 0;
            return;
        }
        //GクラスリストのEnableプロパティを返す
        public bool ClassGraphDataGEnable()
        {
            return gEnable;
        }
        //GクラスリストのDecodeIndexプロパティを返す
        public int ClassGraphDataDecodeIndex()
        {
            return index;
        }
        //Gクラスのリストのデコードの中止
        public void ClassGraphDataDecodeCancel()
        {
            // The flag is set before Join so the worker stops at its next chunk. It is reset after
            // Join so a later run is not cancelled at once, and the list is cleared only once the
            // worker can no longer append to it.
            this.gCancel = true;
            this.CreateGraphDataJoin();
            this.gCancel = false;
            this.ClassGraphDataListClear();
        }

        //駆動情報から、加速度情報を算出する。
        //[in] D[3]：駆動情報のバイト配列
        //[out] A[3]:加速度情報を返す配列
        public Boolean GraphDataConvert_A(byte[] D, ref float[] A)
        {
            {
                int answer;
                // Each byte b maps linearly to (2b - 255) / 85, or to (2b - 236) / 85 for index 2.
                // For example, b = 170 at index 0 gives 85 / 85 = 1.0, and b = 128 at index 2
                // gives 20 / 85 ≈ 0.235. A must be at least as long as D.
                for (int i = 0; i < D.Length; i++)
                {
                    answer = Convert.ToInt32(D[i]);
                    if (i == 2)
                    {
                        answer = answer * 2 - 236;
                    }
                    else
                    {
                        answer = answer * 2 - 255;
                    }
                    A[i] = answer / 85f;
                }
            }
		    return true;		
        }

        //駆動情報の増分から、加速度情報の増分を算出
        //[in] maxD[3]：駆動情報の増分のバイト配列
        //[out] dA[3]:加速度情報を返す配列
        public Boolean GraphDataConvert_dA(byte[] maxD,byte[] minD, ref float[] dA)
        {
            {
                int answer;
                // Each byte is scaled by 6/255, so 255 gives 6.0 and 85 gives 2.0. maxD needs at
                // least dA.Length bytes.
                for (int i = 0; i < dA.Length; i++)
                {
                    answer = Convert.ToInt32(maxD[i]);
                    dA[i] = answer / (255 / 6f);
                }
            }
		    return true;		
        }


        //グラフ情報のスケールを算出
        //totalTime[out]:総時間[s]
        //timeConvert[out]:単位換算した時間の数
        //type[out]:時間の単位、s:second, m:minute, h:hour
        //return 換算した時間を目盛りの間隔で割った値
        public float ScaleSetup(ref Int64 totalTime, ref float timeConvert, ref string type)
        {
            try
            {
                UInt32 startInt = 0;
                UInt32 endInt = 0;
                // Zeroed first so that both early returns report a total time of 0.
                totalTime = 0;

                if (this.comData == null)
                {
                    return 0;
                }
                this.comData.PlayMinPosOffset(PlayTimeMin.USER_START, ref startInt);
                this.comData.PlayMaxPosOffset(PlayTimeMax.USER_END, ref endInt);

                // The span runs from the user start offset to the user end offset. An end before
                // the start returns 1.
                Int64 time = (Int64)endInt - (Int64)startInt;

                if(time < 0)
                {
                    return 1;
                }
                // The unit follows the span: up to 180 s stays in seconds, up to 10800 s becomes
                // minutes, and anything longer becomes hours. For example, 600 s gives "m" with
                // timeConvert 10.
                totalTime = time;

                //時間換算
                if (time <= (3 * 60))   //3m
                {
                    //秒単位
                    type = "s";
                    timeConvert = (float)time;
                }
                else if (time <= (3 * 60 * 60)) //3h
                {
                    //分単位
                    type = "m";
                    timeConvert = (float)(time / 60.0f);
                }
                else
                {
                    //時間単位
                    type = "h";
                    timeConvert = (float)(time / 60.0f / 60.0f);
                }

                //目盛りの間隔を算出
                byte num = 0;
                float timeConvertModi = (float)(timeConvert);
                // Divides by 10 until the value falls below 10, then maps the rounded leading
                // digit: 1 to 1, 2 to 2, 3 or 4 to 5, anything else to 10. A span of 0 skips the
                // loop, leaving num 0 and a result of 0.
                while (timeConvert > 0)
                {
                    if (timeConvertModi < 10f && timeConvertModi > 0)
                    {
                        float timeConvertLower = timeConvertModi;
                        // Holds values from 9 up to 10 at 9 so they cannot round up to 10.
                        if (timeConvertModi >= 9f && timeConvertModi < 10f)
                        {
                            timeConvertModi = 9f;
                        }
                        if ((timeConvertLower / 10f) == 0.5f)
                        {
                            timeConvertLower += 0.1f;
                        }
                        // Math.Round defaults to round-half-to-even, so 2.5 becomes 2 and 3.5
                        // becomes 4.
                        timeConvertModi = (float)Math.Round(timeConvertLower);
                        timeConvertModi = timeConvertModi * 10f;
                        if (timeConvertModi == 10)
                        {
                            num = 1;
                            break;
                        }
                        else if (timeConvertModi == 20)
                        {
                                num = 2;
                                break;
                        }
                        else if (timeConvertModi == 30 || timeConvertModi == 40)
                        {
                                num = 5;
                                break;
						}
                        else
                        {
                            num = 10;
                            break;
                        }
                    }
                    else
                    {
                        timeConvertModi = timeConvertModi / 10f;
                    }
                }

                float timeBase;
                if (num > 0)
                {
                    timeBase = (float)(timeConvert);
                    // num1 is the integer part of log10, one less than the digit count. Trace for
                    // 120 s: the loop reduces 120 to 1.2, which rounds to 1, so num = 1; num1 = 2,
                    // timeBase = 10, and the method returns 12.
                    int num1 = (int)Math.Log10(timeBase);
                    timeBase = (float)(num * Math.Pow(10, num1 - 1));
                }
                else
                {
                    timeBase = 1f;
                }

                return (float)(timeConvert) / timeBase;
            }
            catch(Exception e)
            {
               throw e;
            }
        }

        //リストにグラフ用情報追加処理スレッド
        private void CreateGraphDataThreadFunc(object obj)
        {
            int speedEvent = 0;
            // Kept in a field so that ScaleSetup can read the user start and end positions.
            this.comData = (CommonData)obj;

            //データから駆動情報Gxx,GyyGzzを抜き出し、convertGxx,convertGyy,convertGzzに格納
            this.index = 0;

            // Chunks are handled in list order. mRiffChunkGps must have at least as many entries
            // as mRiffChunkG.
            foreach (RiffChunk rchildG in comData.mRiffChunkG)
            {
                if (this.gCancel == true)
                {
                    return;
                }
                RiffChunk rchildGps;
                rchildGps = comData.mRiffChunkGps[index];

                //加速度情報をバイト配列に抜き出す。
                var getGxxx = new byte[3];
                var getGxxx_pre = new byte[3];
                var getGxxx_now = new byte[3];	//現在の加速度

                var convertGxxx = new float[3];
                var convertGxxx_diff = new float[3];	//加速度の増分

                UInt32 chunkSizeG = 0;
                // Read fills Data and returns its size. The current reading is at bytes 1-3. Only
                // chunks longer than 4 bytes supply bytes 4-6 and 7-9 for the increment; otherwise
                // those arrays stay zero.
                chunkSizeG = rchildG.Read();

                Array.ConstrainedCopy(rchildG.Data, 1, getGxxx_now, 0, 3);
                if (chunkSizeG > 4)
                {
                    Array.ConstrainedCopy(rchildG.Data, 4, getGxxx_pre, 0, 3);
                    Array.ConstrainedCopy(rchildG.Data, 7, getGxxx, 0, 3);
                }
                rchildG.Free();

                //速度情報を取得し格納する。(GPS)
                rchildGps.Read();
                //速度の取得モードの取得
                speedEvent = (int)rchildGps.Data[8];

                // Read as hundredths, multiplied by 1.852 (knots to km/h) and truncated to 0.1.
                // For example, 3000 gives 30.00, then 55.56, then 55.5. The speed is set to 0
                // unless mode byte 8 equals 3.
                UInt32 speedBase = BitConverter.ToUInt32(rchildGps.Data, 24);

                float speedKM = ((float)speedBase / 100f);
                speedKM *= 1.852f;
                float speed = (float)(Math.Floor(speedKM * 10f) / 10f);

                //速度取得モードがGPSじゃなかったら速度情報を0とする。
                if (speedEvent != 3)
                    speed = 0;
                rchildGps.Free();

                //駆動情報をバイト配列から、加速度情報に変換して格納
                GraphDataConvert_A(getGxxx_now, ref convertGxxx);

                //リスト内部の値を追加する。
                if (index == 0)
                {
                    //先頭のパート
                    GrapthData wk = new GrapthData();
                    // The first record has no predecessor, so its increments are zero.
                    wk.flUDdiffG = 0.0f;	//UD diff
                    wk.flLRdiffG = 0.0f;	//LR diff
                    wk.flFRdiffG = 0.0f;	//FR diff
                    // Element 0 is stored as UD and element 2 as FR, so the -236 offset in
                    // GraphDataConvert_A applies to the FR value.
                    wk.flUDG = convertGxxx[0];	//UD
                    wk.flLRG = convertGxxx[1];	//LR
                    wk.flFRG = convertGxxx[2];	//FR
                    wk.state = speedEvent;        //速度状態
                    if (speed < 0)
                    {
						wk.uSpeed = 0f;
					}else{
						wk.uSpeed = speed;
                    }
                    this.listGraphData.Add(wk);		//常時保持するリスト
                }
                else
                {
                    GrapthData gDataPre;
                    gDataPre = this.listGraphData[this.listGraphData.Count-1];
                    GrapthData wk = new GrapthData();

                    //増分を算出して、convertに格納
                    GraphDataConvert_dA(getGxxx_pre, getGxxx, ref convertGxxx_diff);
                    {
                        wk.flUDdiffG = convertGxxx_diff[0];	//UD
                        wk.flLRdiffG = convertGxxx_diff[1];	//LR
                        wk.flFRdiffG = convertGxxx_diff[2];	//FR

                        wk.flUDG = convertGxxx[0];			//その時点の加速度情報
                        wk.flLRG = convertGxxx[1];
                        wk.flFRG = convertGxxx[2];
                        wk.state = speedEvent;		//速度状態
                        if (speed < 0)
                        {
						    wk.uSpeed = 0f;
					    }else{
						    wk.uSpeed = speed;
					    }
                        this.listGraphData.Add(wk);		//常時保持するリスト
                    }
                }
                // Advanced only after the record is added. A cancelled run returns before this
                // point and leaves gEnable false.
                index++;
            }
            // Every chunk is in the list: the graph data is ready.
            this.gEnable = true;
        }

        //グラフ用の情報を作成(スレッド起動)
        public void CreateGraphDataStart(CommonData com)
        {
            // Each call creates a new thread and replaces mThread. The worker resets index but
            // neither clears the list nor resets gEnable, so records from an earlier run remain
            // unless ClassGraphDataListClear runs first.
            mThread = new System.Threading.Thread(new ParameterizedThreadStart(this.CreateGraphDataThreadFunc));
            mThread.Start(com);
        }
        public void CreateGraphDataJoin()
        {
            if (mThread != null)
            {
                // Blocks until the worker ends, and returns at once if no thread was ever started.
                mThread.Join();
            }
        }

        //リストパラメータ
        public List<GrapthData> ListGraphData
        {
            // Returns the live list, which the worker may still be appending to. gEnable becoming
            // true marks it complete.
            get { return listGraphData; }
        }

        public static ClassGraphDataList Instance
        {
            get
            {
                // The unlocked check avoids taking the lock once the instance exists. The check
                // inside the lock stops two threads from both creating one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ClassGraphDataList();
                    }
                }
                return instance;
            }
        }

    }	//メソッドクラス
}
