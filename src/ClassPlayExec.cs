/*
 * Plays back a recorded RIFF file by drawing its video chunks, decoded as images, onto the owner
 * form with GDI blits and by sending its audio chunks to a waveOut device. PlaySetup starts a
 * video thread and a sound thread; each creates its own ManualResetEvent and blocks on it.
 * SetVideoData takes the chunk lists, reads frame rate and frame size from the first stream header
 * and draws the current frame. PlayStart sets the events so the threads run, PlayStop resets them
 * so the threads park again, and PlayClose aborts and joins both threads. The threads coordinate
 * through comData.PlayIndex, mSoundIndex and the status flags, which each thread clears to stop
 * itself or the other.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;

namespace DriveRecorderViewer
{
    public class ClassPlayExec
    {
        /// <summary>
        /// Raster operation codes passed as dwRop to BitBlt and StretchBlt; SRCCOPY copies source
        /// pixels unchanged.
        /// </summary>
        const uint SRCCOPY = 0x00CC0020;
        const uint SRCAND = 0x008800C6;
        const uint SRCPAINT = 0x00EE0086;
        const uint SRCINVERT = 0x00660046;
        const uint NOTSRCCOPY = 0x00330008;

        /// <summary>
        /// fdwOpen flags for waveOutOpen. With CALLBACK_NULL the sound thread gets no
        /// notifications, so it detects the end of a buffer by polling the header's WHDR_DONE bit.
        /// </summary>
        const uint CALLBACK_TYPEMASK = 0x00070000;
        const uint CALLBACK_NULL = 0x00000000;
        const uint CALLBACK_WINDOW = 0x00010000;
        const uint CALLBACK_TASK = 0x00020000;
        const uint CALLBACK_FUNCTION = 0x00030000;
        const uint CALLBACK_THREAD = CALLBACK_TASK;
        const uint CALLBACK_EVENT = 0x00050000;
        /// <summary>
        /// Lets the system choose any output device that accepts the requested format.
        /// </summary>
        const uint WAVE_MAPPER = 0xFFFFFFFF;

        /// <summary>
        /// Messages a window callback receives when the device opens, closes or finishes a buffer.
        /// </summary>
        public const int MM_WOM_OPEN = 0x3BB;
        public const int MM_WOM_CLOSE = 0x3BC;
        public const int MM_WOM_DONE = 0x3BD;

        /// <summary>
        /// Mirrors winmm return codes: each member after NOERROR is one more than the previous one,
        /// and the wave errors start again at 32.
        /// </summary>
        public enum MMRESULT
        {
            MMSYSERR_NOERROR = 0,
            MMSYSERR_ERROR,
            MMSYSERR_BADDEVICEID,
            MMSYSERR_NOTENABLED,
            MMSYSERR_ALLOCATED,
            MMSYSERR_INVALHANDLE,
            MMSYSERR_NODRIVER,
            MMSYSERR_NOMEM,
            MMSYSERR_NOTSUPPORTED,
            MMSYSERR_BADERRNUM,
            MMSYSERR_INVALFLAG,
            MMSYSERR_INVALPARAM,
            MMSYSERR_HANDLEBUSY,
            MMSYSERR_INVALIDALIAS,
            MMSYSERR_BADDB,
            MMSYSERR_KEYNOTFOUND,
            MMSYSERR_READERROR,
            MMSYSERR_WRITEERROR,
            MMSYSERR_DELETEERROR,
            MMSYSERR_VALNOTFOUND,
            MMSYSERR_NODRIVERCB,
            MMSYSERR_MOREDATA,
            MMSYSERR_LASTERROR = MMSYSERR_MOREDATA,
            WAVERR_BADFORMAT = 32,
            WAVERR_STILLPLAYING,
            WAVERR_UNPREPARED,
            WAVERR_SYNC,
            WAVERR_LASTERROR

        };

        /// <summary>
        /// Native wave header, passed by ref to prepare, write and unprepare. Field order and types
        /// must match the native layout because the driver reads the buffer pointer and length from
        /// it and sets dwFlags bits.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct WAVEHDR
        {
            public IntPtr lpData;
            public UInt32 dwBufferLength;
            public UInt32 dwBytesRecorded;
            public IntPtr dwUser;
            public uint dwFlags;
            public uint dwLoops;
            public IntPtr lpNext;
            public uint reserved;
        }
        /// <summary>
        /// Bits of WAVEHDR.dwFlags; the sound thread waits for WHDR_DONE.
        /// </summary>
        enum WAVEHDR_FLAG
        {
            WHDR_DONE = 0x00000001,
            WHDR_PREPARED = 0x00000002,
            WHDR_BEGINLOOP = 0x00000004,
            WHDR_ENDLOOP = 0x00000008,
            WHDR_INQUEUE = 0x00000010
        };
        /// <summary>
        /// Format block passed by ref to waveOutOpen; its sequential default layout keeps the
        /// fields in native order.
        /// </summary>
        struct WAVEFORMATEX
        {
            /* format type */
            public ushort wFormatTag;
            /* number of channels (i.e. mono, stereo...) */
            public ushort nChannels;
            /* sample rate */
            public uint nSamplesPerSec;
            /* for buffer estimation */
            public uint nAvgBytesPerSec;
            /* block size of data */
            public ushort nBlockAlign;
            /* number of bits per sample of mono data */
            public ushort wBitsPerSample;
            /* the count in bytes of the size of
            extra information (after cbSize) */
            public ushort cbSize;
        }

        /// <summary>
        /// Shared application data: PlayIndex, play ranges, frame rate, the recording and the
        /// video-to-sound index table mVidToSon.
        /// </summary>
        private CommonData comData;
        /// <summary>
        /// Created and started in PlaySetup; they run until PlayClose aborts them.
        /// </summary>
        private System.Threading.Thread mVideoThread;
        private System.Threading.Thread mSoundThread;
        private Bitmap mDistImage;
        private Form mOwner;

        /// <summary>
        /// One chunk per video frame holding encoded image data, and the audio chunks whose raw
        /// sample bytes are concatenated for waveOut.
        /// </summary>
        private List<RiffChunk> riffListVideo;
        private List<RiffChunk> riffListSound;

        public RiffFile mRecordFile;
        private RiffList mRiffListHdrl;

        /// <summary>
        /// PlayOneShot and PlayStart do nothing unless both flags are true, which first happens
        /// after PlaySetup and then SetVideoData.
        /// </summary>
        private bool mVideoSetup;
        private bool mVideoDataSet;
        /// <summary>
        /// True stretches each frame to 640x480; false draws it at its own size.
        /// </summary>
        private bool mPlayFitFlg;

        /// <summary>
        /// mPlaybackFlg is true for forward and false for reverse. The status flags are true while
        /// a thread is in its running phase; clearing them makes that thread stop and park.
        /// </summary>
        public bool mPlaybackFlg;
        public bool mVideoThreadSts;
        private bool mSoundThreadSts;
        /// <summary>
        /// Set to let a thread run and reset to hold it at WaitOne. Each event is created inside
        /// its thread function, so it stays null until that thread has started.
        /// </summary>
        private ManualResetEvent mVideoManEvent;
        private ManualResetEvent mSoundManEvent;

        /// <summary>
        /// Index of the next audio chunk to queue; it is re-derived from the current video frame
        /// through comData.mVidToSon.
        /// </summary>
        private int mSoundIndex;

        /// <summary>
        /// Frames per second read from the stream header; 10 until a header is read.
        /// </summary>
        public UInt32 mFrameRete;
        public Size mFrameSize;

        /// <summary>
        /// Frames moved per video tick; PlayStop and the forward end check set it to 0.
        /// </summary>
        public int videoInc;

        #region Win32API
        [DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hdc, int nXDest, int nYDest,
           int nWidth, int nHeight, IntPtr hdcSrc,
           int nXSrc, int nYSrc, uint dwRop);
        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
        [DllImport("gdi32.dll")]
        private static extern bool StretchBlt(IntPtr hdcDest, int nXOriginDest, int nYOriginDest,
            int nWidthDest, int nHeightDest,
            IntPtr hdcSrc, int nXOriginSrc, int nYOriginSrc,
            int nWidthSrc, int nHeightSrc, uint dwRop);
        /// <summary>
        /// Milliseconds from timeGetTime; the video thread uses it for frame pacing.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "timeGetTime")]
        public static extern uint MM_GetTime();
        [DllImport("winmm.dll", EntryPoint = "timeBeginPeriod")]
        public static extern uint MM_BeginPeriod(uint uMilliseconds);
        [DllImport("winmm.dll", EntryPoint = "timeEndPeriod")]
        public static extern uint MM_EndPeriod(uint uMilliseconds);
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern MMRESULT waveOutClose(IntPtr hwo);
        [DllImport("winmm.dll", SetLastError = true)]
        static extern MMRESULT waveOutGetNumDevs();
        [DllImport("winmm.dll", SetLastError = true)]
        protected static extern MMRESULT waveOutGetVolume(IntPtr device, ref uint volume);
        /// <summary>
        /// Overloads differ only in how the callback is passed: as a plain integer (used here with
        /// CALLBACK_NULL), as a pointer, or as a delegate.
        /// </summary>
        [DllImport("winmm.dll")]
        static extern MMRESULT waveOutOpen(out IntPtr phwo, uint uDeviceID, ref WAVEFORMATEX pwfx, uint dwCallback, uint dwInstance, uint fdwOpen);
        [DllImport("winmm.dll")]
        static extern MMRESULT waveOutOpen(out IntPtr phwo, uint uDeviceID, ref WAVEFORMATEX pwfx, IntPtr dwCallback, uint dwInstance, uint fdwOpen);

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]

        delegate void waveOutProc(IntPtr hwo, uint uMsg, uint dwInstance, uint dwParam1, uint dwParam2);

        [DllImport("winmm.dll")]
        static extern MMRESULT waveOutOpen(out IntPtr phwo,
             uint uDeviceID, ref WAVEFORMATEX pwfx,
             [MarshalAs(UnmanagedType.FunctionPtr)] waveOutProc dwCallback,
             uint dwInstance, uint fdwOpen);

        [DllImport("winmm.dll", SetLastError = true)]
        public static extern int waveOutPause(IntPtr hwo);
        /// <summary>
        /// Prepare, write and unprepare each accept the header as bytes, as a pointer or by ref;
        /// the sound thread uses the ref WAVEHDR form.
        /// </summary>
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern int waveOutPrepareHeader(IntPtr hwo, [In()]byte[] pwh, int cbwh);
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern int waveOutPrepareHeader(IntPtr hwo, IntPtr lpHdr, int cbwh);
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern int waveOutPrepareHeader(IntPtr hwo, ref WAVEHDR lpHdr, int cbwh);
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern int waveOutReset(IntPtr hwo);
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern int waveOutRestart(IntPtr hwo);
        [DllImport("winmm.dll", SetLastError = true)]
        protected static extern int waveOutSetVolume(IntPtr device, uint volume);
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern int waveOutUnprepareHeader(IntPtr hwo, [In()]byte[] pwh, int cbwh);
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern int waveOutUnprepareHeader(IntPtr hwo, IntPtr lpHdr, int cbwh);
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern int waveOutUnprepareHeader(IntPtr hwo, ref WAVEHDR lpHdr, int cbwh);
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern int waveOutWrite(IntPtr hwo, [In()]byte[] pwh, int cbwh);
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern int waveOutWrite(IntPtr hwo, IntPtr lpHdr, int cbwh);
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern int waveOutWrite(IntPtr hwo, ref WAVEHDR lpHdr, int cbwh);
        #endregion
        /// <summary>
        /// 再生の準備
        /// </summary>
        /// <param name="playAreaImage">データを表示するBITMAPデータ</param>
        public void PlaySetup(Bitmap playAreaImage,Form owner,CommonData com)
        {
            // Resets all playback state to stopped and forward, then starts both threads, which
            // wait until PlayStart sets their events. comData must be assigned here before
            // SetVideoData runs, because SetVideoData reads from it.
            comData = com;
            mOwner = owner;
            mDistImage = playAreaImage;
            mVideoSetup = true;
            mPlayFitFlg = false;
            mVideoDataSet = false;
            mPlaybackFlg = true;
            mVideoThreadSts = false;
            mSoundThreadSts = false;
            mVideoThread = new Thread(new ThreadStart(VideoPlayThreadFunc));
            mSoundThread = new Thread(new ThreadStart(SoundPlayThreadFunc));
            mVideoThread.Start();
            mSoundThread.Start();
        }
        /// <summary>
        /// 再生するデータの設定
        /// </summary>
        /// <param name="videoData">領域イメージ</param>
        /// <param name="AudioData">音情報</param>
        /// <param name="hdrlList">ヘッダーデータ</param>
        /// <param name="RecordFile">録画情報</param>
        public void SetVideoData(List<RiffChunk> videoData, List<RiffChunk> AudioData, RiffList hdrlList, RiffFile RecordFile)
        {
            // Resets both events first so the threads park at their next wait before the lists and
            // rate below are replaced.
            PlayStop();
            mRecordFile = RecordFile;
            riffListVideo = videoData;
            riffListSound = AudioData;
            mFrameRete = 10;
            // Searches for the hdrl list in comData.mRecordFile[0], not in the RecordFile
            // argument; the first list whose type is hdrl is used.
            foreach (RiffList list in comData.mRecordFile[0].ChildList)
            {
                if (list.FCCListType == "hdrl")
                {
                    mRiffListHdrl = list;
                    break;
                }
            }
            UInt32 frame=0,second=0;
            // Only the first child list of hdrl is examined: a non-strl list breaks at once, and
            // the break after the inner loop ends the search after the first strl.
            foreach (RiffList list in mRiffListHdrl.ChildList)
            {
                // hdrl以下のリストstrl以外なら抜けます
                if (list.FCCListType != "strl")
                    break;

                // チャンクを探してbmihのデータを読み込みます。
                foreach (RiffChunk chunk in list.Child)
                {
                    if (chunk.FourCC == "strh")
                    {
                        chunk.Read();
                        // In an AVI stream header, 0x14 is dwScale and 0x18 is dwRate, so rate /
                        // scale gives frames per second. Example: scale 1, rate 15 gives 15; scale
                        // 1000, rate 29970 gives 29, since integer division truncates. A zero in
                        // either value becomes 1, and a quotient of 0 (rate below scale) becomes
                        // 1.
                        frame = BitConverter.ToUInt32(chunk.Data, 0x14);
                        second = BitConverter.ToUInt32(chunk.Data, 0x18);
                        if (frame <= 0) frame = 1;
                        if (second <= 0) second = 1;
                        mFrameRete = second / frame;
                        if (mFrameRete <= 0)
                            mFrameRete = 1;
                        chunk.Free();
                        comData.mFrameRate = mFrameRete;
                    }
                    if (chunk.FourCC == "strf")
                    {
                        chunk.Read();
                        // The video strf chunk is a BITMAPINFOHEADER, with biWidth at offset 4 and
                        // biHeight at offset 8.
                        mFrameSize.Width = (int)BitConverter.ToUInt32(chunk.Data, 0x4);
                        mFrameSize.Height = (int)BitConverter.ToUInt32(chunk.Data, 0x8);
                        chunk.Free();
                    }
                }
                break;
            }
            // Sound restarts at the first chunk, playback is enabled, and the frame at
            // comData.PlayIndex is drawn at once.
            mSoundIndex = 0;
            mVideoDataSet = true;
            PlayOneShot(comData.PlayIndex);
        }
        /// <summary>
        /// 指定した場所のデータを表示する
        /// </summary>
        /// <param name="index">映像データ列のindex</param>
        public bool PlayOneShot(int index)
        {
            // Returns false without drawing when setup is incomplete, there is no video list, or
            // the index is outside 0 to Count - 1.
            if (mVideoSetup == false || mVideoDataSet == false)
                return false;
            if (riffListVideo == null)
                return false;
            if (riffListVideo.Count <= index)
                return false;
            if (index < 0)
                return false;
            bool res = Dispvideo(riffListVideo[index]);
            return res;
        }
        /// <summary>
        /// 再生を停止する
        /// </summary>
        public void PlayStop()
        {
            // The threads finish their current iteration and then block at WaitOne. While a sound
            // block is playing, the sound thread's poll loop sees the cleared flag and stops that
            // block.
            mVideoThreadSts = false;
            if (mVideoManEvent != null)
                mVideoManEvent.Reset();
            mSoundThreadSts = false;
            if (mSoundManEvent != null)
                mSoundManEvent.Reset();
            videoInc = 0;
        }
        /// <summary>
        /// 再生するビデオの大きさを全体にするかどうか
        /// </summary>
        /// <param name="flg">全体に表示する場合はtrue</param>
        public void PlayFit(bool flg)
        {
            // Invalidate repaints the owner form; the new fit mode applies from the next frame
            // Dispvideo draws.
            mPlayFitFlg = flg;
            mOwner.Invalidate();
        }
        /// <summary>
        /// 動画の再生を開始する
        /// </summary>
        /// <param name="Playback">true:順方向 false逆方向</param>
        /// <param name="index">再生映像データの先頭index</param>
        /// <param name="inc">再生速度</param>
        public void PlayStart(bool Playback, int index, int inc)
        {
            if (mVideoSetup == false || mVideoDataSet == false)
                return;
            // On a change of direction, speed falls back to 1 if inc is 1 and to 2 otherwise.
            // Example: playing forward at 8 and calling reverse with inc 8 gives videoInc 2. In
            // the same direction, inc is used as given. Both cases are then clamped to 1 through
            // 64.
            if (mPlaybackFlg != Playback)
            {
                if (inc == 1)
                    videoInc = 1;
                else
                    videoInc = 2;
            }
            else
                videoInc = inc;
            if (videoInc <= 0)
                videoInc = 1;
            const int SpeedMax = 64;
            if (videoInc > SpeedMax)
                videoInc = SpeedMax;

            mPlaybackFlg = Playback;

            // The end check below uses e from GetPlayPosition, while the video thread checks
            // against the bounds from GetPlayUserPos.
            int s = 0, e = 0;
            comData.GetPlayPosition(ref s, ref e);
            int s1 = 0, e1 = 0;
            comData.GetPlayUserPos(ref s1, ref e1);

            // Sound runs only forward at speed 1. mSoundIndex is mapped from the current frame,
            // and the sound thread stays parked if the frame is already at the end. Every other
            // mode stops sound.
            if (mPlaybackFlg && videoInc == 1)
            {
                mSoundIndex = Convert.ToInt32(comData.mVidToSon[comData.PlayIndex]);
                if (comData.PlayIndex == e)
                {
                    mSoundThreadSts = false;
                    mSoundManEvent.Reset();
                }
                else
                {
                    mSoundManEvent.Set();
                }
            }
            else
            {
                mSoundThreadSts = false;
                if (mSoundManEvent != null)
                    mSoundManEvent.Reset();
            }
            // Releases the video thread last, after the direction, speed and sound state are set.
            mVideoManEvent.Set();
        }
        private bool Dispvideo(RiffChunk video)
        {
            UInt32 needSize;

            // チャンクを探して読み込みます。
            try
            {
                // Read returns the number of bytes loaded. Zero, or a count that differs from the
                // chunk size, means the frame cannot be decoded, so the data is freed and false is
                // returned.
                needSize = video.Read();
                if (needSize == 0)
                {
                    video.Free();
                    return false;
                }
                if (video.Size != needSize)
                {
                    video.Free();
                    return false;
                }
            }
            catch
            {
                return false;
            }

            // The frame bytes are decoded by GDI+ as an image. The finally block disposes the
            // stream and frees the chunk data whether or not decoding succeeds.
            MemoryStream videoDataStream = new MemoryStream(video.Data);

            Bitmap img;
            try
            {
                img = new Bitmap(videoDataStream);
            }
            catch
            {
                return false;
            }
            finally
            {
                videoDataStream.Dispose();
                video.Free();
            }
            // GetHbitmap makes a separate GDI bitmap, which DeleteObject releases at the end of
            // the drawing block. The lock on mOwner keeps the video thread and direct PlayOneShot
            // calls from drawing at the same time.
            IntPtr bmpp = img.GetHbitmap();
            lock (mOwner)
            {
                Graphics gra = mOwner.CreateGraphics();
                Graphics mem = Graphics.FromImage(img);
                IntPtr hdc = gra.GetHdc();
                IntPtr mht = mem.GetHdc();
                // The GDI bitmap is selected into the image's memory DC as the blit source. The
                // previous object is selected back before the DC is released, and both HDCs are
                // released before their Graphics objects are disposed.
                IntPtr mbmp = SelectObject(mht, bmpp);
                // Fit mode stretches the whole image to 640x480 at (0,17). Otherwise, an image
                // smaller than 640x480 in both dimensions is centred in the area offset by (4,17):
                // a 320x240 frame goes to (4+160, 17+120) = (164,137). Any other size is drawn at
                // (4,17) at full size.
                if (mPlayFitFlg)
                    StretchBlt(hdc, 0, 17, 640, 480, mht, 0, 0, img.Width, img.Height, SRCCOPY);
                else
                {
                    if (img.Width < 640 && img.Height < 480)
                        BitBlt(hdc, 4 + (640 - img.Width) / 2, 17 + (480 - img.Height) / 2, img.Width, img.Height, mht, 0, 0, SRCCOPY);
                    else
                        BitBlt(hdc, 4, 17, img.Width, img.Height, mht, 0, 0, SRCCOPY);
                }
                SelectObject(mht, mbmp);
                mem.ReleaseHdc(mht);
                gra.ReleaseHdc(hdc);
                gra.Dispose();
                mem.Dispose();
                DeleteObject(bmpp);
                img.Dispose();
            }
            return true;
        }
        #region スレッド
        /// <summary>
        /// 動画再生スレッドを停止する
        /// </summary>
        public void PlayClose()
        {
            // Both threads are aborted before either is joined. Each thread catches
            // ThreadAbortException, and the sound thread's finally blocks reset and close the
            // device; Join waits for that cleanup to finish.
            mVideoThread.Abort();
            mSoundThread.Abort();
            mVideoThread.Join();
            mSoundThread.Join();
        }
        /// <summary>
        /// 動画再生スレッド処理
        /// </summary>
        private void VideoPlayThreadFunc()
        {
            try
            {
                // Each iteration waits on the event, checks the range end, steps PlayIndex, starts
                // sound if needed, draws the frame and spins until the frame deadline. Time used
                // beyond one frame period is carried into the next deadline.
                UInt32 startTime = 0;
                UInt32 startTime2 = 0;
                UInt32 waitTimeMin = 0;
                UInt32 waitTimeMax = 0;
                UInt32 waitTime = 0;
                mVideoManEvent = new ManualResetEvent(false);
                while (true)
                {
                    startTime2 = MM_GetTime();
                    try
                    {
                        // The thread ends if waiting fails, for example once the event has been
                        // disposed.
                        mVideoManEvent.WaitOne();
                        mVideoThreadSts = true;
                    }
                    catch
                    {
                        return;
                    }
                    int s = 0, e = 0;
                    comData.GetPlayUserPos(ref s, ref e);

                    // Forward playback stops and parks at the user end e and clears videoInc.
                    // Reverse playback stops at s but leaves videoInc unchanged.
                    if (mPlaybackFlg)
                    {
                        // Stopping relies on an exact match with the end index. The PlayIndex
                        // setter clamps to the play range, so a videoInc above 1 lands on e.
                        if (comData.PlayIndex == e)
                        {
                            mVideoThreadSts = false;
                            mVideoManEvent.Reset();
                            videoInc = 0;
                            continue;
                        }
                        else
                        {
                            comData.PlayIndex += videoInc;
                        }
                    }
                    else
                    {
                        if (comData.PlayIndex == s)
                        {
                            mVideoThreadSts = false;
                            mVideoManEvent.Reset();
                            continue;
                        }
                        else
                        {
                            comData.PlayIndex -= videoInc;
                        }
                    }
                    // Restarts a sound thread that has parked itself, for example after it stopped
                    // at the end of its data while video kept playing at normal forward speed.
                    if (mPlaybackFlg == true && videoInc == 1 && mSoundThreadSts == false)
                    {
                        mSoundManEvent.Set();
                    }
                    // The period is 1000 / fps in whole milliseconds (15 fps gives 66). The
                    // deadline is now plus the period minus the previous overrun. Example at 10
                    // fps: if the last iteration took 130 ms, the overrun is 30 and the next
                    // deadline is now plus 70.
                    startTime = MM_GetTime() + (1000 / mFrameRete);
                    startTime -= waitTimeMax;
                    waitTime = 1000 / mFrameRete;
                    waitTime -= waitTimeMax;
                    PlayOneShot(comData.PlayIndex);
                    // waitTimeMax briefly holds a timestamp here; the lines after the spin loop
                    // replace it with the new overrun.
                    waitTimeMax = MM_GetTime();
                    while (startTime > MM_GetTime()) Thread.Sleep(0);
                    // startTime2 was taken before WaitOne, so the measured time covers the whole
                    // iteration, including any time spent blocked at the event.
                    waitTimeMin = MM_GetTime();
                    waitTimeMin -= startTime2;
                    if (waitTimeMin > waitTime)
                        waitTimeMax = waitTimeMin - waitTime;
                    else
                        waitTimeMax = 0;
                }
            }
            catch (ThreadAbortException)
            { }
        }
        private void SoundPlayThreadFunc()
        {
            // ReadInto receives the buffer by ref, so it can replace the 512-byte array. The
            // output format is 8-bit mono PCM: nBlockAlign is 1*8/8 = 1, and nAvgBytesPerSec
            // equals the sample rate.
            byte[] mBuffer = new byte[512];
            mSoundManEvent = new ManualResetEvent(false);

            WAVEFORMATEX wfx = new WAVEFORMATEX();
            wfx.wFormatTag = 1;                // ﾌｫｰﾏｯﾄ種別
            wfx.nChannels = 1;                 // モノラルなら 1．ステレオなら 2
            wfx.nSamplesPerSec = 13183;       // サンプリング周波数
            wfx.wBitsPerSample = 8;  // 量子化ビット数(8, 16 いずれか)          
            wfx.nBlockAlign = (ushort)(wfx.nChannels * wfx.wBitsPerSample / 8);
            wfx.nAvgBytesPerSec = wfx.nSamplesPerSec * wfx.nBlockAlign;

            IntPtr hWaveOut = new IntPtr();
            try
            {
                // If the device cannot be opened the thread ends and sound never plays. PlayStart
                // can still set the sound event, because the event was created before the open.
                if (waveOutOpen(out hWaveOut, WAVE_MAPPER, ref wfx, 0x00, 0, CALLBACK_NULL) != MMRESULT.MMSYSERR_NOERROR) return;

                // One header is reused for every block; only lpData and dwBufferLength are set per
                // block.
                WAVEHDR wOutHdr = new WAVEHDR();
                wOutHdr.dwFlags = 0;   // プロパティフラグ(WHDR_xxxのOR組み合わせ。それぞれの値については省略)
                wOutHdr.dwLoops = 1;   // ループ回数
                wOutHdr.dwBytesRecorded = 0;   // 録音時に使用される帯域幅
                wOutHdr.dwUser = System.IntPtr.Zero; //ユーザーデータ
                wOutHdr.lpNext = System.IntPtr.Zero;//バッファバッグのポインタ
                wOutHdr.reserved = 0;//予約領域

                while (true)
                {
                    try
                    {
                        mSoundManEvent.WaitOne();
                        mSoundThreadSts = true;
                    }
                    catch
                    {
                        return;
                    }
                    // While there is no sound list, or the index is out of range (reset to 0), the
                    // thread sleeps 100 ms and retries for as long as the event stays set.
                    if (riffListSound == null)
                    {
                        Thread.Sleep(100);
                        continue;
                    }
                    if (mSoundIndex < 0 || riffListSound.Count <= mSoundIndex)
                    {
                        mSoundIndex = 0;
                        Thread.Sleep(100);
                        continue;
                    }
                    // Consecutive chunks are joined into one block below 100000 bytes. Empty
                    // chunks are skipped. A chunk that would bring the total to 100000 or more
                    // ends the block without advancing the index, so it starts the next block.
                    // Example: with 512-byte chunks, 195 chunks give 99840 bytes, and the 196th
                    // (100352) ends the block, about 7.6 seconds of sound.
                    byte[] tmpBuffer = new byte[100000];
                    IntPtr hData;
                    uint totalSize = 0;
                    while (true)
                    {
                        if (mSoundIndex >= riffListSound.Count)
                            break;

                        UInt32 size = riffListSound[mSoundIndex].ReadInto(ref mBuffer);
                        if (size == 0)
                        {
                            mSoundIndex++;
                            continue;
                        }
                        if (100000 <= totalSize + size)
                            break;
                        if (mBuffer == null)   // 本当は領域オーバだが、次の処理に期待
                        {
                            Thread.Sleep(0);
                            continue;
                        }
                        Array.ConstrainedCopy(mBuffer, 0, tmpBuffer, (int)totalSize, (int)size);
                        totalSize += size;
                        riffListSound[mSoundIndex].Free();
                        mSoundIndex++;
                        if (mSoundIndex >= riffListSound.Count)
                            break;
                    }
                    // The block is copied to unmanaged memory because the driver reads it after
                    // waveOutWrite returns. The thread then polls every millisecond until
                    // WHDR_DONE is set. It stops early if sound is stopped, or if the video thread
                    // has stopped, in which case it also parks itself.
                    if (totalSize > 0)
                    {
                        hData = Marshal.AllocHGlobal((int)totalSize);
                        Marshal.Copy(tmpBuffer, 0, hData, (int)totalSize);
                        wOutHdr.lpData = hData;
                        wOutHdr.dwBufferLength = totalSize;
                        waveOutPrepareHeader(hWaveOut, ref wOutHdr, Marshal.SizeOf(wOutHdr));
                        waveOutWrite(hWaveOut, ref wOutHdr, Marshal.SizeOf(wOutHdr));

                        try
                        {
                            while ((wOutHdr.dwFlags & (int)WAVEHDR_FLAG.WHDR_DONE) == 0)
                            {
                                if (mSoundThreadSts == false)
                                    break;
                                Thread.Sleep(1);
                                if (mVideoThreadSts == false)
                                {
                                    mSoundThreadSts = false;
                                    mSoundManEvent.Reset();
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            // Reset returns the header to the application before unprepare, so it
                            // is safe to free the unmanaged buffer afterwards. This runs also when
                            // PlayClose aborts the thread while the block plays.
                            waveOutReset(hWaveOut);
                            waveOutUnprepareHeader(hWaveOut, ref wOutHdr, Marshal.SizeOf(wOutHdr));
                            Marshal.FreeHGlobal(hData);
                        }
                    }
                    // After each block, the sound position is re-derived from the current video
                    // frame, so audio realigns with video once per block rather than continuing
                    // from the last queued chunk.
                    tmpBuffer = null;
                    mSoundIndex = Convert.ToInt32(comData.mVidToSon[comData.PlayIndex]);
                }
            }
            catch (ThreadAbortException)
            { }
            finally
            {
                // Runs when the thread ends, whether by abort or by an early return.
                waveOutClose(hWaveOut);
            }
        }
        #endregion

    }
}
