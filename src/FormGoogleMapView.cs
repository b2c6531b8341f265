/*
 * Shows a recorded drive route on a map inside an embedded WebBrowser. A caller passes a list of
 * GPS chunks to FormGoogleMapView_SetHtml, which starts a worker thread. That thread reads each
 * chunk whose position lies in the range from comData.GetPlayUserPosG, converts usable positions
 * to decimal degrees and wraps them in a Google Maps JavaScript page. It writes the page to
 * GpsMap.html and queues navigation through the main form's BeginInvoke. mProgressIndex exposes
 * how many chunks have been visited, and mCancel lets other code stop the loop early; a user close
 * only hides the window, so the instance is reused.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Threading;

namespace DriveRecorderViewer
{
    public class FormGoogleMapView : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.WebBrowser webBrowserGoogleMap;

        CommonData comData;
        /// <summary>
        /// Polled once per chunk by the worker loop; when true the thread returns before any HTML
        /// file is written or navigation is queued.
        /// </summary>
        public bool mCancel;//消えるときはアプリが終了する時です
        /// <summary>
        /// Set by the worker thread to the full path of the written page and read by Navigate;
        /// being static, it is shared by every instance of this form.
        /// </summary>
        public static string filePath;
        private List<RiffChunk> riffListGps;
        /// <summary>
        /// Count of GPS chunks the worker has visited, including those outside the play range;
        /// reset to 0 before each run and returned by progressIndex.
        /// </summary>
        public int mProgressIndex;
        /// <summary>
        /// Holds the most recent worker thread; each SetHtml call replaces it, so SetHtmlJoin waits
        /// only for the latest run.
        /// </summary>
        Thread mThread;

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
            this.webBrowserGoogleMap = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowserGoogleMap
            // 
            this.webBrowserGoogleMap.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowserGoogleMap.Location = new System.Drawing.Point(0, 0);
            this.webBrowserGoogleMap.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowserGoogleMap.Name = "webBrowserGoogleMap";
            this.webBrowserGoogleMap.ScrollBarsEnabled = false;
            this.webBrowserGoogleMap.Size = new System.Drawing.Size(821, 631);
            this.webBrowserGoogleMap.TabIndex = 0;
            this.webBrowserGoogleMap.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowserGoogleMap_DocumentCompleted);
            // 
            // FormGoogleMapView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(821, 631);
            this.Controls.Add(this.webBrowserGoogleMap);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormGoogleMapView";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "走行マップ";
            this.Load += new System.EventHandler(this.FormGoogleMapView_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormGoogleMapView_FormClosing);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Loads an empty XHTML document so the browser shows a blank page until a map file has
        /// been generated.
        /// </summary>
        public FormGoogleMapView(CommonData com)
        {
            comData = com;
            InitializeComponent();
            string htmlstr = "";
            htmlstr += "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\"";
            htmlstr += "\"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">";
            htmlstr += "<html xmlns=\"http://www.w3.org/1999/xhtml\">";
            htmlstr += "<head>";
            htmlstr += "</head>";
            htmlstr += "<body>";
            htmlstr += "</body>";
            htmlstr += "</html>";
            webBrowserGoogleMap.DocumentText = htmlstr;


        }

        private void FormGoogleMapView_Load(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Blocks the caller until the current worker thread ends; does nothing if no run has been
        /// started.
        /// </summary>
        public void FormGoogleMapView_SetHtmlJoin()
        {
            if (mThread != null)
            {
                mThread.Join();
            }
        }
        /// <summary>
        /// Waits for any running worker and then resets the progress count, so progressIndex
        /// reports 0 afterwards.
        /// </summary>
        public void FormGoogleMapView_Clean()
        {
            FormGoogleMapView_SetHtmlJoin();
            mProgressIndex = 0;
        }
        /// <summary>
        /// Resets progress and starts the page build on a new thread with gpsData as its argument;
        /// it returns at once, and the map appears later when the thread queues navigation.
        /// </summary>
        public void FormGoogleMapView_SetHtml(List<RiffChunk> gpsData)
        {
            mProgressIndex = 0;
            mThread = new Thread(new ParameterizedThreadStart(_FormGoogleMapView_SetHtml));
            mThread.Start(gpsData);
        }
        /// <summary>
        /// Thread body: walks the chunks in order, collects consecutive usable positions into
        /// JavaScript arrays and assembles the page from the template strings declared below.
        /// </summary>
        private void _FormGoogleMapView_SetHtml(object obj)
        {
            List<RiffChunk> gpsData = (List<RiffChunk>)obj;
            riffListGps = gpsData;
            byte[] b;

            // Per-point buffers indexed by qq; qq grows by at most one per chunk, so Count is
            // always large enough.
            ushort[] tLatA = new ushort[riffListGps.Count];
            ushort[] tLatB = new ushort[riffListGps.Count];
            double[] lat = new double[riffListGps.Count];
            ushort[] tLonA = new ushort[riffListGps.Count];
            uint[] tLonB = new uint[riffListGps.Count];
            double[] lon = new double[riffListGps.Count];

            double latMap0 = 0;
            double lonMap0 = 0;
            double latMap1 = 0;
            double lonMap1 = 0;
            // qq counts points in the array currently being written, and cp becomes 1 once any
            // point is logged. latMap0/lonMap0 track the last logged point, which becomes the map
            // center. latMap1/lonMap1 hold the previous point for duplicate suppression and are
            // cleared when a chunk without a usable position appears.
            int qq = 0;
            int gpsPoint;
            int cp = 0;
            string mapPoint = "";
            //============================================
            string tHead = @"<!DOCTYPE html PUBLIC ""-//W3C//DTD HTML 4.01 Transitional//EN"">  
<html>  
<head>  
    <title>Google Maps V3</title>  
    <meta http-equiv=""content-type"" content=""text/html; charset=utf-8"" />  
<meta name=""viewport"" content=""initial-scale=1.0, user-scalable=no"" />
<meta name=""viewport"" content=""width=device-width, initial-scale=1.0, user-scalable=no"" />

    <script type=""text/javascript"" src=""https://maps.googleapis.com/maps/api/js?key=YOUR_API_KEY""></script> 
";
            // Default center used when no point is logged; replaced after the loop by the last
            // logged point.
            string tHead2 = @"center: new google.maps.LatLng(0,0),
";
            string tSci = @"<script type=""text/javascript"">
    google.maps.event.addDomListener(window, 'load', function() {
    var mapdiv = document.getElementById('map');
    var myOptions = {
        zoom: 14,
";
            string tScii = @"      mapTypeId: google.maps.MapTypeId.ROADMAP,
        navigationControl: true,
        mapTypeControl: true,
        scaleControl: true
   };
   var map = new google.maps.Map(mapdiv, myOptions);
";

            // Appended after each closed mapPoints array: turns it into LatLng objects, draws a
            // red polyline and puts markers on the first and last points of that run.
            string tScii2 = @"    //GPSロガー所得データを配列に格納
        var points = [];
        for (var i = 0, len = mapPoints.length; i < len; ++i) {
            points.push(new  google.maps.LatLng(mapPoints[i][0], mapPoints[i][1]));
         };
";
            string tScii3 = @"    //地図上のGPSロガー取得点をラインで結ぶ
    var pPath =  new google.maps.Polyline( {
            path:  points,
            strokeColor: ""#ff3300"",
            strokeOpacity: 1.0,
            strokeWeight: 3
            });
        pPath.setMap(map);
";
            string tScii4 = @"    //地図上のGPSロガー取得点にマーカーを立てる
    var marker = new google.maps.Marker({
                 position: new google.maps.LatLng(mapPoints[0][0], mapPoints[0][1]),
                        map: map
                     });
    var marker = new google.maps.Marker({
                position: new google.maps.LatLng(mapPoints[mapPoints.length - 1][0], mapPoints[mapPoints.length - 1][1]),
                        map: map 
                     });
";
            string tFoot = "}); </script> </head>";
            string tBody = @"<body>
     <div id=""map"" style=""width:100% ; height:100%""></div>
</body>";
            string tEnd = "</html>";
            // Page with only the API script and an empty map div, used when no point is logged.
            string tHtmlGpslogNull = tHead + " </head>" + tBody + tEnd;
            int tempStart = 0;
            int tempEnd =0;
            // Fills tempStart and tempEnd; a chunk is used only if its 1-based position
            // mProgressIndex lies between them, inclusive.
            comData.GetPlayUserPosG(ref tempStart, ref tempEnd);

            foreach (RiffChunk riffGps in riffListGps)
            {
                if (mCancel == true)
                {
                    return;
                }
                // Incremented before the range test, so the first chunk has position 1.
                mProgressIndex++;
                // Data loaded here is released by Free on each of the three branches below.
                riffGps.Read();
                // Byte 8 of the chunk data is a status value; only 3 is treated as a usable
                // position.
                b = riffGps.Data;
                //時刻情報以外
                gpsPoint = Convert.ToByte(b[8]);

                //範囲内であれば
                if ((tempStart <= mProgressIndex) && (tempEnd >= mProgressIndex))
                {

                    // Any other status ends the current run: the trailing comma is cut, the array
                    // is closed and the drawing script appended, so separate runs become separate
                    // lines on the map. Clearing latMap1/lonMap1 makes the next usable position
                    // logged even if it repeats the last one.
                    if (gpsPoint != 3)
                    {
                        riffGps.Free();
                        latMap1 = 0;
                        lonMap1 = 0;
                        if (qq != 0)
                        {
                            // Removes from the last comma onward, dropping the comma and newline
                            // after the final entry before the closing bracket is added.
                            mapPoint = mapPoint.Remove(mapPoint.LastIndexOf(','));
                            mapPoint += "\n";
                            mapPoint += "];\n\n";
                            mapPoint += tScii2;
                            mapPoint += tScii3;
                            mapPoint += tScii4;
                            qq = 0;
                        }
                    }
                    else
                    {
                        //ログデータ取得
                        //ログ取得できているか判別
                        //GPSロガーからの緯度 tLatA:整数部 tLatB:小数部
                        tLatA[qq] = Convert.ToUInt16(b[15]);    //下記と同じ結果
                        // Little-endian 16-bit value from bytes 14 (low) and 15 (high); bytes 12
                        // and 13 give the latitude fraction the same way.
                        tLatA[qq] <<= 8;
                        tLatA[qq] += Convert.ToUInt16(b[14]);

                        tLatB[qq] = Convert.ToUInt16(b[13]);
                        tLatB[qq] <<= 8;
                        tLatB[qq] += Convert.ToUInt16(b[12]);

                        double tl;
                        // Byte 10 equal to 'N' keeps latitude positive; any other value makes it
                        // negative.
                        if (Convert.ToChar(b[10]) == 'N')
                        { tl = 1.0; }   //北緯
                        else
                        { tl = -1.0; }  //南緯

                        //GPSロガーからの経度 tLonA:整数部 tLonB:小数部
                        tLonA[qq] = Convert.ToUInt16(b[17]);
                        tLonA[qq] <<= 8;
                        tLonA[qq] += Convert.ToUInt16(b[16]);

                        // The longitude fraction is a 32-bit little-endian value from bytes 20
                        // (lowest) to 23 (highest), unlike the 16-bit latitude fraction.
                        tLonB[qq] = Convert.ToUInt32(b[23]);
                        tLonB[qq] <<= 8;
                        tLonB[qq] += Convert.ToUInt32(b[22]);
                        tLonB[qq] <<= 8;
                        tLonB[qq] += Convert.ToUInt32(b[21]);
                        tLonB[qq] <<= 8;
                        tLonB[qq] += Convert.ToUInt32(b[20]);

                        double lol;
                        // Byte 11 equal to 'E' keeps longitude positive; anything else makes it
                        // negative.
                        if (Convert.ToChar(b[11]) == 'E')
                        { lol = 1.0; }     //東経
                        else
                        { lol = -1.0; }    //西経

                        riffGps.Free();

                        // A point is used only if all four parts are nonzero; otherwise it is
                        // skipped without closing the current run.
                        if (((tLatA[qq] != 0) && (tLatB[qq] != 0)) && ((tLonA[qq] != 0) && (tLonB[qq] != 0)))
                        {
                            // The integer part divided by 100 gives whole degrees; the remainder
                            // plus fraction/10^4 gives minutes, divided by 60. E.g. tLatA 3541,
                            // tLatB 1234, 'N': 35 + (41 + 0.1234)/60 = 35.685390.
                            lat[qq] = (double)(tLatA[qq] / 100) * tl;//GPSの緯度（北緯・南緯）*（-1）＝緯度の度
                            double t;
                            t = (double)(tLatA[qq] % 100);//GPSの緯度
                            tLatB[qq].ToString();
                            double func2 = tLatB[qq];
                            double func1 = Math.Pow(10.0f, 4.0f);
                            func2 /= func1;
                            t += func2;
                            t /= 60;
                            lat[qq] += t * tl;

                            // Same scheme with the fraction scaled by 10^9: tLonA 13945, tLonB
                            // 123456789, 'E' gives 139 + 45.123456789/60 = 139.752058.
                            lon[qq] = (double)(tLonA[qq] / 100) * lol;//GPSの緯度（北緯・南緯）*（-1）＝緯度の度
                            t = (double)(tLonA[qq] % 100);//GPSの緯度
                            tLonB[qq].ToString();
                            func2 = tLonB[qq];
                            func1 = Math.Pow(10.0f, 9.0f);
                            func2 /= func1;
                            t += func2;
                            t /= 60;
                            lon[qq] += t * lol;

                            // A point equal to the previously logged one is not written again, so
                            // a stationary stretch adds only one entry.
                            if ((latMap1 != lat[qq]) || (lonMap1 != lon[qq]))
                            {
                                // The first point of a run opens a new mapPoints declaration.
                                if (qq == 0)
                                {
                                    mapPoint += "//GPSロガー取得データ（経度、緯度）\n";
                                    mapPoint += "var mapPoints = [\n";
                                }

                                //緯度経度いずれか違えばログ
                                // JavaScript numbers: the decimal point is '.' whatever the locale.
                                mapPoint += string.Format(CultureInfo.InvariantCulture, "[{0:0.000000},{1:0.000000}],\n", lat[qq], lon[qq]);


                                cp = 1;
                                latMap0 = lat[qq];
                                lonMap0 = lon[qq];
                                latMap1 = lat[qq];
                                lonMap1 = lon[qq];
                                qq++;
                            }
                        }
                    }
                }
                else
                {
                    riffGps.Free();
                }
            }
            // Closes the last run if the loop ended while a run was still open.
            if (qq != 0)
            {
                mapPoint = mapPoint.Remove(mapPoint.LastIndexOf(','));
                mapPoint += "\n";
                mapPoint += "];\n\n";
                mapPoint += tScii2;
                mapPoint += tScii3;
                mapPoint += tScii4;
            }
            // Centers the map on the last logged point, with six decimals and '.' as separator.
            if (cp != 0)
            {
                tHead2 = "center: new google.maps.LatLng(";
                tHead2 += string.Format(CultureInfo.InvariantCulture, "{0:0.000000},{1:0.000000}),\n", latMap0, lonMap0);
            }
            //ARMではポイントが見つからないのを考慮
            if (mapPoint.Equals(""))
            {
                mapPoint = tHtmlGpslogNull;
            }
            else
            {
                // Assembly order: API script, map options with center, map creation, the point
                // arrays and their drawing code, the end of the load handler, then the body with
                // the map div.
                mapPoint = tHead + tSci + tHead2 + tScii + mapPoint + tFoot + tBody + tEnd;
            }


            // The page goes to the temp folder unless that folder's parent is named WINDOWS in any
            // letter case. In that case, or when the temp path does not exist, the executable's
            // folder is used.
            filePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            if (System.IO.Directory.Exists(System.IO.Path.GetTempPath()))
            {
                filePath = System.IO.Path.GetTempPath();
                // The trailing separator is taken off, or GetParent returns the temp folder itself.
                DirectoryInfo di = Directory.GetParent(filePath.TrimEnd(Path.DirectorySeparatorChar));
                string windowTemp = "WINDOWS";
                if (windowTemp.CompareTo(di.Name.ToUpper()) == 0)
                {
                    filePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                }
            }
            // Guarantees a separator before the file name; GetTempPath already ends with one,
            // while GetDirectoryName does not.
            if (filePath[filePath.Length - 1] != '\\')
            {
                filePath += "\\";
            }
            filePath += "GpsMap.html";

            StreamWriter sw;
            try
            {
                // false overwrites any earlier GpsMap.html rather than appending.
                using (sw = new StreamWriter(filePath, false))
                {
                    sw.WriteLine(mapPoint);
                    //閉じる
                    sw.Close();
                }
            }
            catch
            {
                // On a write failure the error is shown and the thread ends without navigating, so
                // the browser keeps its previous page.
                MessageBox.Show("GoogleMapのファイル書き込みができませんでした", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return ;
            }
            //ローカルファイル表示
            // The WebBrowser is used on the UI thread only. This window may have no handle yet, so
            // the call is queued through the main window.
            comData.mMainForm.BeginInvoke(new MethodInvoker(delegate
            {
                webBrowserGoogleMap.ScriptErrorsSuppressed = true;
                Navigate();
            }));
        }
        /// <summary>
        /// Loads the page at the static filePath written by the last completed run.
        /// </summary>
        public void Navigate()
        {
            webBrowserGoogleMap.Navigate(filePath);
        }
        /// <summary>
        /// A user close is cancelled and the window hidden, keeping the instance and its browser
        /// for later display; closes for other reasons proceed.
        /// </summary>
        private void FormGoogleMapView_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;//削除しないように
                this.Hide();
            }
        }
        private void webBrowserGoogleMap_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
        }
        /// <summary>
        /// Returns the number of chunks the worker has visited so far in the current run.
        /// </summary>
        public int progressIndex()
        {
            return mProgressIndex;
        }
    }
}
