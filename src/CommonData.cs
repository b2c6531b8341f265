/*
 * Holds the state of one open recording and the play position within it. Create runs a dialog that
 * loads the file into the shared chunk lists and RiffFile array, and Delete empties them again;
 * MakerFileOpen then matches mark counters against the UTC chunk list. Positions are frame indexes
 * into mRiffChunkUtc and live in two ranges: the bar range set by SetPlayPosition and the user
 * range set by SetPlayUserPos, each under its own lock, and the user range may wrap past the bar
 * end. The PlayIndex setters clamp or wrap into the user range, keep mPlayIndexG in step and can
 * push the result to the main form. Time lookups read a uint counter at byte 4 of a UTC chunk and,
 * where a DateTime is wanted, convert it against mBaseUtcT and mUtcBaseCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using DriveRecorderViewer.Properties;
using DriveRecorderViewer.Forms;
namespace DriveRecorderViewer
{
    /// <summary>
    /// One instance serves the main form across files: Create and Delete refill and empty the same
    /// list objects rather than making new ones.
    /// </summary>
    public class CommonData
    {
        /// <summary>
        /// Selects one byte per char or two bytes per char in ConvertStrToBytes and
        /// ConvertBytesToStr.
        /// </summary>
        public enum ByteSize { One, Two };

        /// <summary>
        /// Main form that receives bar position and range updates and is disabled by Delete.
        /// </summary>
        public FormMovie mMainForm;

        /// <summary>
        /// Counter value that corresponds to mBaseUtcT; UtcBaseCount subtracts a chunk counter from
        /// it to get the seconds before that time.
        /// </summary>
        public uint mUtcBaseCount;

        /// <summary>
        /// Record files opened for the current recording, packed from index 0; the loops in Create
        /// and Delete stop at the first null slot.
        /// </summary>
        public RiffFile[] mRecordFile;

        public string mFileName;

        public bool mInit;

        /// <summary>
        /// Created once in CommonData_Init and handed by reference to the load dialog in Create;
        /// Delete clears them without replacing the list objects.
        /// </summary>
        public List<RiffChunk> mRiffChunkVideo;
        public List<RiffChunk> mRiffChunkSound;
        /// <summary>
        /// An index into this list is the frame position used by PlayIndex and by both ranges; each
        /// chunk's Data holds a uint counter at byte offset 4.
        /// </summary>
        public List<RiffChunk> mRiffChunkUtc;
        public List<RiffChunk> mRiffChunkGps;
        public List<RiffChunk> mRiffChunkG;

        /// <summary>
        /// Disposed by Delete and created only in CommonData_Init.
        /// </summary>
        public RiffList mRiffListMovi;
        public RiffList mRiffListHdrl;
        public RiffList mRiffListInfo;

        public static bool OpenCancel = false;

        // メイン画像ファイルに対してリングにしたい範囲(フレーム単位)
        private int mPlayMinUserPos = 0;
        private int mPlayMaxUserPos = 0;

        // バーに対してリングバッファ化に必要な範囲(フレーム単位)
        private int mPlayMinCount = 0;
        private int mPlayMaxCount = 0;

        // メイン画像のファイルに対する現在位置(フレーム単位)
        private int mPlayIndex = 0;

        // グラフに対する現在位置
        private int mPlayIndexG = 0;

        public Bitmap MainImage;
        public Bitmap GraphImage;

        public bool mSerialFlag = false;

        /// <summary>
        /// True when the loaded file has the rec extension; Create sets it and Delete clears it.
        /// </summary>
        public bool mRecFlag;

        /// <summary>
        /// A chunk counter c maps to mBaseUtcT minus (mUtcBaseCount − c) seconds, so with a base
        /// count of 1000 a counter of 990 is ten seconds before mBaseUtcT.
        /// </summary>
        public DateTime mBaseUtcT;

        /// <summary>
        /// Path prefix that SdFileCheck and CurrentDirectory join directly to names with no
        /// separator added, so a non-empty value has to end in one; it is static and shared by all
        /// instances.
        /// </summary>
        public static string mSdDrive;

        /// <summary>
        /// UserLock guards the user range fields and PosLock the bar range fields; each getter
        /// copies both ends under one lock so Min and Max come from the same update.
        /// </summary>
        private object UserLock = new object();
        private object PosLock = new object();

        public bool mGraphRedrawFlag = false;

        /// <summary>
        /// Filled by MakerFileOpen and cleared by Delete.
        /// </summary>
        public MarkData mMarkData;
        public uint mTrigerS;
        public uint mTrigerT;
        public uint mTrigerE;

        public uint mUtcId = 0;
        /// <summary>
        /// Both are reset to 0 by Delete.
        /// </summary>
        public int mTrigerMinPosition = 0;
        public int mTrigerMaxPosition = 0;

        public ArrayList mVidToSon;
        public ArrayList mVidToGps;
        public ArrayList mVidToKa;

        public bool ready = false;
        /// <summary>
        /// Read by G2NormalOffset and Normal2GOffset; while it is 0, both return 0 for any input.
        /// </summary>
        public uint mFrameRate = 0;
        public bool ReadSettingGraph = false;
        public bool ReadSettingGMaps = false;
        public bool ReadSettingGraphComp = false;
        public bool ReadSettingGMapsComp = false;

        public bool mModeG;

        public CommonData( FormMovie MainForm )
        {
            this.mMainForm = MainForm;

            this.CommonData_Init();
        }

        /// <summary>
        /// Allocates fresh lists, RiffLists, record slots and mark data, and clears mInit; the
        /// record array has 1001 slots, all null until a load fills them.
        /// </summary>
        public void CommonData_Init()
        {
            mInit = false;
            mRiffListMovi = new RiffList();
            mRiffListHdrl = new RiffList();
            mRiffListInfo = new RiffList();

            mRiffChunkVideo = new List<RiffChunk>();
            mRiffChunkSound = new List<RiffChunk>();
            mRiffChunkUtc = new List<RiffChunk>();
            mRiffChunkGps = new List<RiffChunk>();
            mRiffChunkG = new List<RiffChunk>();

            mBaseUtcT = new System.DateTime();

            mRecordFile = new RiffFile[1001];

            mMarkData = new MarkData();
        }
        /// <summary>
        /// Loads fileName through a modal FormBgDialog and returns its result. Abort or Cancel
        /// empties everything through Delete; Retry empties everything and then runs a second
        /// dialog in open mode on the same name, and that second result is the one returned.
        /// </summary>
        public DialogResult Create( string fileName )
        {
            int cnt;

            // Closes files left from the previous recording, stopping at the first empty slot or
            // the first file that is not open; the slots themselves are kept.
            for( cnt=0; mRecordFile[cnt] != null; cnt ++ )
            {
                if (this.mRecordFile[cnt] == null || !this.mRecordFile[cnt].mFileOpend)
                {
                    break;
                }
                this.mRecordFile[cnt].CloseFile();
            }

            this.mFileName = fileName;
            // The dialog gets the record array by ref and the same list objects this class holds,
            // not copies, so changes it makes to them are seen here once ShowDialog returns.
            DriveRecorderViewer.Forms.FormBgDialog dlgGetFrameCount = new DriveRecorderViewer.Forms.FormBgDialog( ref mRecordFile, this.mFileName, FormBgDialog.BGDIALOG_MODE.BGMODE_TIME_CHECK,this );
            dlgGetFrameCount.ListMovi = this.mRiffListMovi;
            dlgGetFrameCount.ListHdrl = this.mRiffListHdrl;
            dlgGetFrameCount.ListInfo = this.mRiffListInfo;

            dlgGetFrameCount.ListVideo = this.mRiffChunkVideo;
            dlgGetFrameCount.ListSound = this.mRiffChunkSound;
            dlgGetFrameCount.ListUtc = this.mRiffChunkUtc;
            dlgGetFrameCount.ListGps = this.mRiffChunkGps;
            dlgGetFrameCount.ListG = this.mRiffChunkG;

            FileInfo fi = new FileInfo( this.mFileName );
            // The extension is compared without case, so ".REC" also sets mRecFlag.
            if (fi.Extension.ToLower().CompareTo(".rec") == 0)
            {
                this.mRecFlag = true;
            }
            else
            {
                this.mRecFlag = false;
            }

            // ShowDialog blocks until the dialog closes; only Abort, Cancel and Retry are acted
            // on, and any other result leaves the loaded state in place.
            DialogResult ret = dlgGetFrameCount.ShowDialog();
            if (ret == DialogResult.Abort)
            {
                this.Delete();
                this.mFileName = null;
                mRecFlag = false;
            }
            else if (ret == DialogResult.Cancel)
            {
                this.Delete();
                this.mFileName = null;
                mRecFlag = false;
            }
            else if (ret == DialogResult.Retry)
            {
                // Delete clears mFileName and mRecFlag, so both are set again from fileName before
                // the second dialog.
                this.Delete();
                this.mFileName = fileName;

                fi = new FileInfo( this.mFileName );
                if (fi.Extension.ToLower().CompareTo(".rec") == 0)
                {
                    this.mRecFlag = true;
                }
                else
                {
                    this.mRecFlag = false;
                }
                // The second pass uses open mode instead of the time check mode of the first.
                dlgGetFrameCount = new FormBgDialog( ref mRecordFile, this.mFileName, FormBgDialog.BGDIALOG_MODE.BGMODE_OPEN,this );
                dlgGetFrameCount.ListMovi = this.mRiffListMovi;
                dlgGetFrameCount.ListHdrl = this.mRiffListHdrl;
                dlgGetFrameCount.ListInfo = this.mRiffListInfo;

                dlgGetFrameCount.ListVideo = this.mRiffChunkVideo;
                dlgGetFrameCount.ListSound = this.mRiffChunkSound;
                dlgGetFrameCount.ListUtc = this.mRiffChunkUtc;
                dlgGetFrameCount.ListGps = this.mRiffChunkGps;
                dlgGetFrameCount.ListG = this.mRiffChunkG;

                ret = dlgGetFrameCount.ShowDialog();
                if (ret == DialogResult.Abort)
                {
                    this.Delete();
                    this.mFileName = null;
                    mRecFlag = false;
                }
                else if (ret == DialogResult.Cancel)
                {
                    this.Delete();
                    this.mFileName = null;
                    mRecFlag = false;
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads the mark point file (recording name with .smk) into mMarkData: ten auto then ten
        /// manual recorder second counters, 0 for an empty slot. A mark is enabled only where its
        /// second is in this file. No file means no mark points.
        /// </summary>
        public void MakerFileOpen()
        {
            // Clearing first means marks from the previous recording never survive, even when no
            // smk file exists.
            this.mMarkData.Clear();
            string smkName = Path.ChangeExtension( this.mFileName, ".smk" );
            if ( !File.Exists( smkName ) )
            {
                return;
            }
            // Fixed 512-byte buffer: a shorter file leaves the rest at zero, which reads as empty
            // slots. Auto counters take bytes 0 to 39 and manual ones bytes 40 to 79.
            byte[] header = new byte[512];
            using ( FileStream fs = new FileStream( smkName, FileMode.Open, FileAccess.Read ) )
            {
                fs.Read( header, 0, header.Length );
            }
            DateTime time = new DateTime();
            for ( int i = 0; i < 10; i++ )
            {
                this.mMarkData.autoTick[i] = BitConverter.ToUInt32( header, i * 4 );
                this.mMarkData.manuTick[i] = BitConverter.ToUInt32( header, 40 + i * 4 );
                if ( this.mMarkData.autoTick[i] != 0 )
                {
                    this.UtcTimeIntConvert( ref time, this.mMarkData.autoTick[i] );
                    // Invariant culture keeps the slashes and colons of the pattern whatever the
                    // user's locale.
                    this.mMarkData.autoTimeStr[i] = time.ToString( "yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture );
                    // PlayTimeFindList searches the loaded UTC chunks, so marks can only be
                    // enabled after the chunk list and bar range are in place.
                    this.mMarkData.autoTsEnable[i] = ( this.PlayTimeFindList( this.mMarkData.autoTick[i] ) != -1 );
                }
                if ( this.mMarkData.manuTick[i] != 0 )
                {
                    this.UtcTimeIntConvert( ref time, this.mMarkData.manuTick[i] );
                    this.mMarkData.manuTimeStr[i] = time.ToString( "yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture );
                    this.mMarkData.manuTsEnable[i] = ( this.PlayTimeFindList( this.mMarkData.manuTick[i] ) != -1 );
                }
            }
        }

        /// <summary>
        /// Returns the object to its no-file state: lists emptied, RiffLists disposed, record files
        /// closed and their slots nulled, marks and trigger positions reset, main form controls
        /// disabled and the map view cleaned. The list objects themselves stay, so references held
        /// elsewhere remain valid but empty.
        /// </summary>
        public void Delete()
        {
            this.mRiffChunkVideo.Clear();
            this.mRiffChunkSound.Clear();
            this.mRiffChunkUtc.Clear();
            this.mRiffChunkGps.Clear();
            this.mRiffChunkG.Clear();

            this.mRiffListMovi.Dispose();
            this.mRiffListHdrl.Dispose();
            this.mRiffListInfo.Dispose();

            // Walks the packed slots from 0 up to the first null.
            for (int cnt = 0; mRecordFile[cnt] != null; cnt++)
            {
                if( this.mRecordFile[cnt] == null)
                {
                    break;
                }
                this.mRecordFile[cnt].CloseFile();
                this.mRecordFile[cnt] = null;
            }

            this.mMarkData.Clear();

            mTrigerMinPosition = 0;
            mTrigerMaxPosition = 0;

            mFileName = null;
            mRecFlag = false;

            mMainForm.FormControlEnable( false );
            mMainForm.GetformGoogleMap().FormGoogleMapView_Clean();


            this.ReadSettingGraphComp = false;
            this.ReadSettingGMapsComp = false;
        }

        /// <summary>
        /// One keeps the first byte BitConverter gives for each char, which is the low byte on a
        /// little-endian machine, so 'A' (0x0041) gives 0x41 and any char above 0xFF keeps only its
        /// low byte. Two copies both bytes of each char, giving 2 × Length bytes.
        /// </summary>
        public byte[] ConvertStrToBytes( string str, ByteSize byteSize )
        {
            byte[] bytRetValue;

            char[] chrCharacter = str.ToCharArray();

            if( byteSize == ByteSize.One )
            {
                bytRetValue = new byte[ str.Length ];
                byte[][] Byte = new byte[str.Length][];
                for (int i = 0; i < chrCharacter.Length; i++)
                {
                    Byte[i] = BitConverter.GetBytes(chrCharacter[i]);
                    bytRetValue[i] = Byte[i][0];
                }
            }
            else
            {
                bytRetValue = new byte[ str.Length * 2];
                byte[][] Byte = new byte[str.Length*2][];
                int move = 0;
                for (int i = 0; i < chrCharacter.Length; i++)
                {
                    Byte[i] = BitConverter.GetBytes(chrCharacter[i]);

                    for (int j = 0; j < Byte[i].Length; j++)
                    {
                        bytRetValue[move + j] = Byte[i][j];
                    }
                    move += 2;
                }
            }

            return bytRetValue;
        }

        /// <summary>
        /// Reverse of ConvertStrToBytes. One maps each byte to the char with the same code, 0 to
        /// 255. Two reads chars from byte pairs, so for an odd length the last byte is ignored; for
        /// example, 5 bytes give 2 chars.
        /// </summary>
        public string ConvertBytesToStr( byte[] bytes, ByteSize byteSize )
        {
            char[] chrRetValue;

            if( byteSize == ByteSize.One )
            {
                chrRetValue = new char[bytes.Length];
                for (int i = 0; i < bytes.Length; i++)
                {
                    chrRetValue[i] = Convert.ToChar(bytes[i]);
                }

            }
            else
            {
                chrRetValue = new char[bytes.Length / 2];
                int move = 0;
                for (int i = 0; i < chrRetValue.Length; i++)
                {
                    chrRetValue[i] = BitConverter.ToChar(bytes, move);

                    move += 2;
                }

            }

            string strRetValue = new string(chrRetValue);

            return strRetValue;
        }
        /// <summary>
        /// Setting converts the value to a frame index, passes it through the PlayIndex clamp and
        /// then stores the given value as is. At frame rate 5, setting 7 gives PlayIndex 3 (7 / 2);
        /// the PlayIndex setter stores 6 as the G index, and the last line replaces it with 7.
        /// </summary>
        public int PlayIndexG
        {
            get
            {
                return this.mPlayIndexG;
            }
            set
            {
                this.PlayIndex = this.G2NormalOffset(value);
                this.mPlayIndexG = value;
            }
        }
        /// <summary>
        /// Same as the PlayIndexG setter but routed through PlayIndexEx, so the main form's bar
        /// moves too.
        /// </summary>
        public int PlayIndexExG
        {
            set
            {
                this.PlayIndexEx = this.G2NormalOffset(value);
                this.mPlayIndexG = value;
            }
        }

        /// <summary>
        /// Setting clamps into the user range and then derives mPlayIndexG from the result.
        /// </summary>
        public int PlayIndex
        {
            get
            {
                return this.mPlayIndex;
            }
            set
            {
                int Min=0, Max=0;
                int User_Min=0, User_Max=0;
                this.GetPlayPosition( ref Min, ref Max );
                this.GetPlayUserPos(ref User_Min, ref User_Max);
                // Plain range: clamp to its ends. With a user range of 10 to 50, setting 60 gives
                // 50 and setting 5 gives 10.
                if( User_Min <= User_Max )
                {
                    if( value > User_Max )
                    {
                        value = User_Max;
                    }

                    if( value < User_Min )
                    {
                        value = User_Min;
                    }
                }
                else
                {
                    // Wrapped range (User_Min above User_Max) runs from User_Min to the bar end
                    // and on from Min to User_Max; each branch tests which part the current index
                    // is in and where the value lands. With bar 0 to 99 and user range 80 to 10:
                    // from 90, setting 120 gives 0; from 5, setting 70 stops at 10; from 85,
                    // setting 70 stops at 80; from 5, setting 7 stays 7 after the modulo by Max +
                    // 1.
                    if( this.mPlayIndex < Max && this.mPlayIndex > User_Min && value <= User_Min )
                    {
                        value = User_Min;
                    }
                    else if (this.mPlayIndex > Min && this.mPlayIndex < User_Max && ( value % ( Max + 1)) >= User_Max )
                    {
                        value = this.mPlayMaxUserPos;
                    }
                    else if (this.mPlayIndex >= Min && this.mPlayIndex < this.mPlayMaxUserPos && value > 0 && (value % (Max + 1)) < this.mPlayMaxUserPos)
                    {
                        value = (value % ((Max + 1)));
                    }
                    else if((this.mPlayIndex <= Max && this.mPlayIndex >= User_Min && value > Max))
                    {
                        value = Min;
                    }
                    else if ((this.mPlayIndex >= Min && this.mPlayIndex <= User_Max && value < Min))
                    {
                        value = Max;
                    }
                }

                // Stored after clamping, with mPlayIndexG derived from it so the two stay in step.
                this.mPlayIndex = value;
                this.mPlayIndexG = this.Normal2GOffset( value );
            }
        }
        /// <summary>
        /// Clamps through PlayIndex and then moves the main form's bar to the clamped index.
        /// </summary>
        public int PlayIndexEx
        {
            set
            {
                this.PlayIndex = value;
                mMainForm.setBer(this.PlayIndex);
            }
        }

        /// <summary>
        /// Stores the value with no clamping or wrapping, then updates the G index and the bar, so
        /// the caller has to keep it within the loaded frames.
        /// </summary>
        public int PlayIndexTL
        {
            set
            {
                this.mPlayIndex = value;
                this.mPlayIndexG = this.Normal2GOffset( value );
                mMainForm.setBer(this.PlayIndex);
            }
        }
        /// <summary>
        /// Like PlayIndex but loops instead of stopping: in a plain range, passing either end jumps
        /// to the other, so with a user range of 10 to 50, setting 51 gives 10 and setting 9 gives
        /// 50.
        /// </summary>
        public int PlayIndexLoop
        {
            set
            {
                int Min = 0, Max = 0;
                int User_Min = 0, User_Max = 0;
                this.GetPlayPosition(ref Min, ref Max);
                this.GetPlayUserPos(ref User_Min, ref User_Max);
                if (User_Min <= User_Max)
                {
                    if (value > User_Max)
                    {
                        value = User_Min;
                    }

                    if (value < User_Min)
                    {
                        value = User_Max;
                    }
                }
                else
                {
                    // Wrapped range: leaving the upper part below User_Min jumps to User_Max,
                    // leaving the lower part above User_Max jumps to User_Min, and passing a bar
                    // end moves to the other bar end. Unlike PlayIndex, no modulo is applied.
                    if (this.mPlayIndex < Max && this.mPlayIndex >= User_Min && value < User_Min)
                    {
                        value = User_Max;
                    }
                    else if (this.mPlayIndex > Min && this.mPlayIndex <= User_Max && value > User_Max)
                    {
                        value = User_Min;
                    }
                    else if ((this.mPlayIndex <= Max && this.mPlayIndex >= User_Min && value > Max))
                    {
                        value = Min;
                    }
                    else if ((this.mPlayIndex >= Min && this.mPlayIndex <= User_Max && value < Min))
                    {
                        value = Max;
                    }
                }

                this.mPlayIndex = value;
                this.mPlayIndexG = this.Normal2GOffset(value);

                mMainForm.setBer(this.PlayIndex);
            }
        }

        /// <summary>
        /// Min may be above Max, which the PlayIndex setters treat as a range wrapping past the bar
        /// end. The form's bar range is updated inside the lock, and the map form is hidden after
        /// the lock is released.
        /// </summary>
        public void SetPlayUserPos( int Min, int Max )
        {
            lock( UserLock )
            {
                mPlayMinUserPos = Min;
                mPlayMaxUserPos = Max;
                mMainForm.setBerRange( mPlayMinUserPos, mPlayMaxUserPos );
            }

            mMainForm.FormGoogleHide();
        }

        public void GetPlayUserPos( ref int Min, ref int Max )
        {
            lock( UserLock )
            {
                Min = mPlayMinUserPos;
                Max = mPlayMaxUserPos;
            }
        }

        /// <summary>
        /// The same ends converted with Normal2GOffset; at frame rate 2, a user range of 3 to 8
        /// reads as 15 to 40.
        /// </summary>
        public void GetPlayUserPosG( ref int Min, ref int Max )
        {
            lock( UserLock )
            {
                Min = this.Normal2GOffset( mPlayMinUserPos );
                Max = this.Normal2GOffset( mPlayMaxUserPos );
            }
        }

        /// <summary>
        /// True when either end differs from the given snapshot, such as one taken earlier with
        /// GetPlayUserPos.
        /// </summary>
        public bool PlayUserCheck( int oldMin, int oldMax )
        {
            lock( UserLock )
            {
                if( oldMin != mPlayMinUserPos || oldMax != mPlayMaxUserPos )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Compares in G units, so the snapshot has to come from GetPlayUserPosG.
        /// </summary>
        public bool PlayUserCheckG( int oldMin, int oldMax )
        {
            lock( UserLock )
            {
                if( oldMin != this.Normal2GOffset( mPlayMinUserPos ) || oldMax != this.Normal2GOffset( mPlayMaxUserPos ) )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the bar range that the PlayIndex setters wrap around and that PlayTimeFindIndex and
        /// PlayTimeFindList search within.
        /// </summary>
        public void SetPlayPosition( int Min, int Max )
        {
            lock (PosLock)
            {
                mPlayMinCount = Min;
                mPlayMaxCount = Max;
            }
        }

        public void GetPlayPosition( ref int Min, ref int Max )
        {
            lock( PosLock )
            {
                Min = mPlayMinCount;
                Max = mPlayMaxCount;
            }
        }

        private void GetPlayPositionG( ref int Min, ref int Max )
        {
            lock( PosLock )
            {
                Min = this.Normal2GOffset( mPlayMinCount );
                Max = this.Normal2GOffset( mPlayMaxCount );
            }
        }

        /// <summary>
        /// True when the bar range differs from the given snapshot.
        /// </summary>
        private bool PlayPositionCheck( int oldMin, int oldMax )
        {
            lock( PosLock )
            {
                if( oldMin != mPlayMinCount || oldMax != mPlayMaxCount )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Length of the user range in frames, end minus start. A wrapped range adds the part from
        /// User_Min to the bar end: with bar end 99 and a user range of 80 to 10, the result is 10
        /// + (99 − 80) = 29.
        /// </summary>
        public int PlayRange
        {
            get
            {
                int Min = 0, Max = 0;
                int User_Min = 0, User_Max = 0;
                this.GetPlayUserPos( ref User_Min, ref User_Max);
                this.GetPlayPosition( ref Min, ref Max );
                if( User_Max >= User_Min )
                {
                    return User_Max - User_Min;
                }
                else
                {
                    int tmp = User_Max;
                    tmp += Max - User_Min;
                    return tmp;
                }
            }
        }

        /// <summary>
        /// Same calculation with both ranges converted to G units.
        /// </summary>
        public int PlayRangeG
        {
            get
            {
                int Min = 0, Max = 0;
                int User_Min = 0, User_Max = 0;
                this.GetPlayUserPosG( ref User_Min, ref User_Max );
                this.GetPlayPositionG( ref Min, ref Max );
                if (User_Max >= User_Min)
                {
                    return User_Max - User_Min;
                }
                else
                {
                    int tmp = User_Max;
                    tmp += Max - User_Min;
                    return tmp;
                }
            }
        }

        /// <summary>
        /// Converts a G index to a frame index. At frame rate 2 or 5 it divides by 10 / rate (5 or
        /// 2), rounding down, so at rate 5 a value of 7 gives 3. Any other nonzero rate maps one to
        /// one, and rate 0 gives 0.
        /// </summary>
        public int G2NormalOffset( int value )
        {
            int Offset = 0;
            if (mFrameRate == 0)
            {
                return 0;
            }
            if (mFrameRate == 2 || mFrameRate == 5)
            {
                Offset = (int)(value / (long)(10 / this.mFrameRate));
            }
            else
            {
                Offset = value;
            }
            return Offset;
        }

        /// <summary>
        /// Inverse scaling: at rate 2 a frame index is multiplied by 5 and at rate 5 by 2, so 3
        /// becomes 15 or 6. A frame index survives the round trip through G2NormalOffset, but a G
        /// index may not: at rate 5, 7 comes back as 6.
        /// </summary>
        public int Normal2GOffset( int value )
        {
            int Offset = 0;
            if (mFrameRate == 0)
            {
                return 0;
            }
            if (mFrameRate == 2 || mFrameRate == 5)
            {
                Offset = (int)(value * (10 / this.mFrameRate));
            }
            else
            {
                Offset = value;
            }

            return Offset;
        }

        /// <summary>
        /// Seconds between a chunk counter and mUtcBaseCount, computed in uint arithmetic; callers
        /// negate the result and add it to mBaseUtcT.
        /// </summary>
        public uint UtcBaseCount(uint time)
        {
            return (this.mUtcBaseCount - time);
        }

        /// <summary>
        /// The assigned value is ignored; any set resets the user range to the whole bar range.
        /// </summary>
        public int PlayDefaultPos
        {
            set
            {
                mPlayMinUserPos = mPlayMinCount;
                mPlayMaxUserPos = mPlayMaxCount;
            }
        }

        /// <summary>
        /// Picks index 0 for FILE_TOP and the user start otherwise, sets time from that chunk's
        /// counter and returns the index. Returns -1 with time unchanged when no UTC chunks are
        /// loaded or any step throws, such as an index beyond the list.
        /// </summary>
        public int PlayMinPosTime(PlayTimeMin type, ref DateTime time)
        {
            try
            {
                int Min = 0;
                int Max = 0;
                this.GetPlayUserPos( ref Min, ref Max );

                if (this.mRiffChunkUtc == null || this.mRiffChunkUtc.Count == 0)
                {
                    return -1;
                }

                int retValue = 0;
                if (type == PlayTimeMin.FILE_TOP)
                {
                    retValue = 0;
                }
                else
                {
                    retValue = Min;
                }

                //Utc Check
                RiffChunk chunk = this.mRiffChunkUtc[ retValue ];
                chunk.Read();
                time = this.mBaseUtcT.AddSeconds( -(long)this.UtcBaseCount( BitConverter.ToUInt32( chunk.Data, 4 ) ) );
                chunk.Free();

                return retValue;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Mirror of PlayMinPosTime for the end: FILE_LAST takes the last UTC chunk, and otherwise
        /// the user end is used.
        /// </summary>
        public int PlayMaxPosTime(PlayTimeMax type, ref DateTime time)
        {
            try
            {
                int Min = 0;
                int Max = 0;
                this.GetPlayUserPos( ref Min, ref Max );

                if (this.mRiffChunkUtc == null || this.mRiffChunkUtc.Count == 0)
                {
                    return -1;
                }

                int retValue = 0;
                if (type == PlayTimeMax.FILE_LAST)
                {
                    retValue = this.mRiffChunkUtc.Count - 1;
                }
                else
                {
                    retValue = Max;
                }

                //Utc Check
                RiffChunk chunk = this.mRiffChunkUtc[ retValue ];
                chunk.Read();
                time = this.mBaseUtcT.AddSeconds( -(long)this.UtcBaseCount( BitConverter.ToUInt32( chunk.Data, 4 ) ) );
                chunk.Free();

                return retValue;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Converts the chunk at the current PlayIndex. A failure is not thrown: it shows a message
        /// with the index and the counter read so far (0 if the read failed first) and still
        /// returns the index, leaving time unchanged.
        /// </summary>
        public int PlayCurrentPosTime(ref  DateTime time)
        {
            uint utcValue = 0;
            if (this.mRiffChunkUtc == null || this.mRiffChunkUtc.Count == 0)
            {
                return -1;
            }

            int currentIndex = this.PlayIndex;
            try
            {
                RiffChunk chunk = this.mRiffChunkUtc[ currentIndex ];
                chunk.Read();
                utcValue = BitConverter.ToUInt32(chunk.Data, 4);
                time = this.mBaseUtcT.AddSeconds(-(long)this.UtcBaseCount(utcValue));
                chunk.Free();
            }
            catch
            {
                string tmp = string.Format( "Pos={0} value={1}", currentIndex, utcValue);
                MessageBox.Show(tmp);
            }

            return currentIndex;
        }


        /// <summary>
        /// Gives the raw counter rather than a DateTime; unlike PlayMinPosTime it catches nothing,
        /// so an out-of-range user start throws to the caller.
        /// </summary>
        public bool PlayMinPosOffset(PlayTimeMin type, ref uint time)
        {
            int Min = 0;
            int Max = 0;
            this.GetPlayUserPos( ref Min, ref Max );

            if( this.mRiffChunkUtc == null || this.mRiffChunkUtc.Count == 0)
            {
                return false;
            }

            int ListPos = 0;
            if( type == PlayTimeMin.FILE_TOP)
            {
                ListPos = 0;
            }
            else
            {
                ListPos = Min;
            }

            //Utc Check
            RiffChunk chunk = this.mRiffChunkUtc[ ListPos ];
            chunk.Read();
            time = BitConverter.ToUInt32(chunk.Data, 4);
            chunk.Free();

            return true;
        }

        /// <summary>
        /// End counterpart: the last chunk's counter for FILE_LAST, and otherwise that of the user
        /// end.
        /// </summary>
        public bool PlayMaxPosOffset(PlayTimeMax type, ref uint time)
        {
            if( this.mRiffChunkUtc == null || this.mRiffChunkUtc.Count == 0)
            {
                return false;
            }

            int Min = 0;
            int Max = 0;
            this.GetPlayUserPos( ref Min, ref Max );

            int ListPos = 0;
            if( type == PlayTimeMax.FILE_LAST)
            {
                ListPos = this.mRiffChunkUtc.Count - 1;
            }
            else
            {
                ListPos = Max;
            }

            //Utc Check
            RiffChunk chunk = this.mRiffChunkUtc[ ListPos ];
            chunk.Read();
            time = BitConverter.ToUInt32(chunk.Data, 4);
            chunk.Free();

            return true;
        }

        /// <summary>
        /// Steps from index one chunk at a time toward the bar start (back) or the bar end (next),
        /// comparing seconds, and returns where the walk stopped, with time set from that chunk.
        /// With seconds A at 0-4, B at 5-9, C at 10-14, D at 15-19 and E from 20, starting at 12:
        /// start/next gives 15, start/back gives 5, other mode next gives 19 and other mode back
        /// gives 9. Returns 0 on an empty list.
        /// </summary>
        public int PlayTimeFindIndex(TimeFindMode mode, int index, TimeFindType type, ref DateTime time)
        {
            if( this.mRiffChunkUtc == null || this.mRiffChunkUtc.Count == 0)
            {
                return 0;
            }

            int Min = 0;
            int Max = 0;
            this.GetPlayPosition( ref Min, ref Max );

            //Utc Check
            int Index = index;
            int retIndex;

            this.mRiffChunkUtc[ Index ].Read();
            uint currentTime = this.UtcBaseCount( BitConverter.ToUInt32( this.mRiffChunkUtc[ Index ].Data, 4 ) );
            this.mRiffChunkUtc[ Index ].Free();

            retIndex = index;
            bool findflag = false;
            uint newTime;
            while( true )
            {
                if (type == TimeFindType.back)
                    Index--;
                else
                    Index++;

                // Stops at either bar end. retIndex stays at the starting chunk if nothing is visited.
                if( Index < Min )
                {
                    break;
                }
                else if( Index > Max )
                {
                    break;
                }

                this.mRiffChunkUtc[ Index ].Read();
                newTime = this.UtcBaseCount( BitConverter.ToUInt32( this.mRiffChunkUtc[ Index ].Data, 4 ) );
                this.mRiffChunkUtc[ Index ].Free();

                if (currentTime != newTime )
                {
                    if( findflag == true )
                    {
                        break;
                    }
                    findflag = true;
                    currentTime = newTime;
                    retIndex = Index;

                    // In start mode, next stops at the first change and back continues to the start
                    // of that second. In other modes, the directions are reversed.
                    if( mode == TimeFindMode.start )
                    {
                        if (type != TimeFindType.next)
                        {
                            continue;
                        }
                        break;
                    }
                    else
                    {
                        if (type != TimeFindType.back)
                        {
                            continue;
                        }
                        break;
                    }
                }
                else
                {
                    // Same second: the position follows the walk, so reaching a bar end returns
                    // the last chunk visited.
                    retIndex = Index;
                }
            }

            RiffChunk chunk = this.mRiffChunkUtc[ retIndex ];
            chunk.Read();
            time = this.mBaseUtcT.AddSeconds(-(long)this.UtcBaseCount(BitConverter.ToUInt32( chunk.Data, 4 )));
            chunk.Free();

            return retIndex;
        }

        /// <summary>
        /// Matches chunks whose converted time equals time exactly, over the whole list rather than
        /// the bar range. Next returns the first match from the start. Back scans from the end and
        /// returns the lowest index of the last run of matches, so matches at 5 to 8 and 20 to 22
        /// give 20. Returns -1 with no match and 0 on an empty list.
        /// </summary>
        public int PlayTimeFindIndex(DateTime time, TimeFindType type)
        {
            int NowIndex = 0;

            if (this.mRiffChunkUtc == null || this.mRiffChunkUtc.Count == 0)
            {
                return 0;
            }

            int Index = 0;
            uint utc;
            if (type == TimeFindType.next)
            {
                for (Index = 0; Index < this.mRiffChunkUtc.Count; Index++)
                {
                    this.mRiffChunkUtc[Index].Read();
                    utc = this.UtcBaseCount(BitConverter.ToUInt32(this.mRiffChunkUtc[Index].Data, 4));
                    this.mRiffChunkUtc[Index].Free();
                    if (this.mBaseUtcT.AddSeconds(-(long)utc).CompareTo(time) == 0)
                        break;
                }

                if (Index == this.mRiffChunkUtc.Count)
                {
                    return -1;
                }
            }
            else
            {
                for (Index = this.mRiffChunkUtc.Count - 1; Index >= 0; Index--)
                {
                    this.mRiffChunkUtc[Index].Read();
                    utc = this.UtcBaseCount(BitConverter.ToUInt32(this.mRiffChunkUtc[Index].Data, 4));
                    this.mRiffChunkUtc[Index].Free();
                    if (this.mBaseUtcT.AddSeconds(-(long)utc).CompareTo(time) == 0)
                    {
                        // NowIndex only records that a match has been seen; the run ends at the
                        // first non-match below it.
                        if (NowIndex == 0)
                        {
                            NowIndex = 1;
                            continue;
                        }
                        else
                            continue;
                    }
                    else if (NowIndex == 1)
                    {
                        Index++;
                        break;
                    }
                    else
                        continue;

                }

                // A run of matches that reaches the first chunk starts at index 0.
                if (Index < 0)
                {
                    return NowIndex == 1 ? 0 : -1;
                }
            }

            return Index;
        }

        /// <summary>
        /// Converts a raw counter, as stored in mark files and chunks, to a DateTime; it sets time
        /// and always returns true.
        /// </summary>
        public bool UtcTimeIntConvert( ref DateTime time, uint utcOffset)
        {
            time = this.mBaseUtcT.AddSeconds(-(long)this.UtcBaseCount(utcOffset));
            return true;
        }
        /// <summary>
        /// Same conversion for a chunk's data bytes, with the counter read from offset 4 to match
        /// the UTC chunk layout.
        /// </summary>
        public bool UtcTimeByteConvert( ref DateTime time, byte[] utcOffset)
        {
            time = this.mBaseUtcT.AddSeconds(-(long)this.UtcBaseCount(BitConverter.ToUInt32( utcOffset, 4 )));
            return true;
        }

        /// <summary>
        /// Returns the index of the UTC chunk whose raw counter equals utcOffset, or -1 if none
        /// does. With no bar range set (Max 0) it scans the whole list from the front; otherwise it
        /// scans from whichever bar end has the closer counter.
        /// </summary>
        public int PlayTimeFindList(uint utcOffset)
        {
            if( this.mRiffChunkUtc == null || this.mRiffChunkUtc.Count == 0 )
            {
                return -1;
            }

            int Min = 0;
            int Max = 0;
            this.GetPlayPosition( ref Min, ref Max );

            uint utc;
            int Index = 0;
            if ( Max == 0 )
            {
                foreach (RiffChunk chunk in mRiffChunkUtc)
                {
                    chunk.Read();
                    utc = BitConverter.ToUInt32(chunk.Data, 4);
                    chunk.Free();

                    if (utcOffset == utc)
                    {
                        return Index;
                    }
                    Index++;
                }
                return -1;
            }
            else
            {
                RiffChunk chunk = this.mRiffChunkUtc[ Min ];
                chunk.Read();
                uint minUtcTemp = BitConverter.ToUInt32( chunk.Data, 4 );
                chunk.Free();

                chunk = this.mRiffChunkUtc[ Max ];
                chunk.Read();
                uint maxUtcTemp = BitConverter.ToUInt32( chunk.Data, 4 );
                chunk.Free();

                // Distances to the counters at the bar ends, in uint arithmetic. With counters of
                // 100 at Min and 200 at Max, a target of 180 gives 80 and 20, so the search runs
                // back from Max; on a tie it also runs back.
                uint minCalc = utcOffset - minUtcTemp;
                uint maxCalc = maxUtcTemp - utcOffset;
                if( Math.Min( minCalc, maxCalc ) == maxCalc )
                {
                    Index = Max;
                    while( Index > 0 )
                    {
                        chunk = this.mRiffChunkUtc[ Index ];
                        chunk.Read();
                        utc = BitConverter.ToUInt32( chunk.Data, 4 );
                        chunk.Free();

                        if (utcOffset == utc)
                        {
                            return Index;
                        }
                        Index--;
                    }
                }
                else
                {
                    Index = Min;
                    while (Index < Max)
                    {
                        chunk = this.mRiffChunkUtc[ Index ];
                        chunk.Read();
                        utc = BitConverter.ToUInt32( chunk.Data, 4 );
                        chunk.Free();

                        if (utcOffset == utc)
                        {
                            return Index;
                        }
                        Index++;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Prefixes fileName with mSdDrive when that is non-empty, and otherwise with the relative
        /// .\ so the name resolves against the process's current directory.
        /// </summary>
        public static string SdFileCheck( string fileName)
        {
            if (mSdDrive != "")
            {
                return mSdDrive + fileName ;
            }
            else
            {
                return ".\\"+fileName ;
            }
        }


        /// <summary>
        /// Prefers a dat folder under mSdDrive, then mSdDrive itself, so for E:\ the first choice
        /// is E:\dat. With an empty mSdDrive it falls back to the process's current directory.
        /// </summary>
        public string CurrentDirectory()
        {
            if (mSdDrive != "")
            {
                if (Directory.Exists(mSdDrive + "dat"))
                {
                    return mSdDrive + "dat";
                }
                else
                {
                    return mSdDrive ;
                }
            }
            else
            {
                return Directory.GetCurrentDirectory();
            }
        }

        /// <summary>
        /// Starting folder for opening files: the saved LastReadPath when it is non-empty and still
        /// exists, and otherwise CurrentDirectory.
        /// </summary>
        public string OpenCurrentDirectory()
        {
            string rtnString = null;
            bool exsistFlag = false;

            if (exsistFlag == false)
            {
                if (Settings.Default.LastReadPath != "")
                {
                    if (Directory.Exists(Settings.Default.LastReadPath))
                    {
                        rtnString = Settings.Default.LastReadPath;
                        exsistFlag = true;
                    }
                    else
                    {
                        exsistFlag = false;
                    }
                }
            }

            if (exsistFlag == false)
            {
                rtnString = CurrentDirectory();
                exsistFlag = true;
            }

            return rtnString;
        }

        /// <summary>
        /// Starting folder for writing: the saved LastWritePath when it exists, and otherwise a DR
        /// folder under the user's Documents folder, created on first use.
        /// </summary>
        public string WriteCurrentDirectory()
        {
            string rtnString = null;

            if (Settings.Default.LastWritePath != "")
            {
                if (Directory.Exists(Settings.Default.LastWritePath))
                {
                    return Settings.Default.LastWritePath;
                }
            }

            rtnString = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\DR";
            if (Directory.Exists(rtnString) == false)
            {
                Directory.CreateDirectory(rtnString);
            }

            return rtnString;
        }
    }
}
