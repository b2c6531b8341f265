/*
 * Parses a RIFF file into a tree of lists and chunks that share one read-only stream, and reads
 * chunk payloads on demand. RiffFile opens the stream, checks the header, then runs
 * RiffList.Decord or DecordInfo on a worker thread. Each list rereads its own header and walks its
 * entries, creating nested RiffList objects for LIST entries and RiffChunk objects that record
 * offset and size and seek past their data. Inside a movi list, IDs are searched for at 512-byte
 * boundaries. The static CommonData.OpenCancel flag, cleared by OpenFile and set by DecordCancel,
 * stops a walk at its next entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace DriveRecorderViewer
{
	// Riff表現クラス
	public class Riff
	{
        /// <summary>
        /// IDs and list types are read into buffers of this length, and the conversions below
        /// refuse shorter arrays.
        /// </summary>
        public const int FOURCC_LEN = 4;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Riff()
		{
		}

		/// <summary>
		/// ４CCバイト表記を数値表記へ変換
		/// </summary>
        public uint ByteToFourCC(byte[] fourCC)
		{
			// Byte 0 becomes the highest byte: {0x01,0x02,0x03,0x04} gives 0x01020304; bytes past
			// the fourth are ignored.
			if (fourCC.Length < FOURCC_LEN) {
				throw new RiffException();
			}
            return ((uint)fourCC[0] << 24) | ((uint)fourCC[1] << 16) |
                ((uint)fourCC[2] << 8) | fourCC[3];
		}

		/// <summary>
		/// ４CC数値表記をバイト表記へ変換
		/// </summary>
        public void FourCCToByte(byte[] dst, uint fourCC)
		{
            // Inverse of ByteToFourCC: writes the value high byte first into dst[0..3] and leaves
            // later elements untouched.
            if (dst.Length < FOURCC_LEN) {
                throw new RiffException();
            }
			dst[0] = (byte)((fourCC & 0xff000000) >> 24);
			dst[1] = (byte)((fourCC & 0x00ff0000) >> 16);
			dst[2] = (byte)((fourCC & 0x0000ff00) >> 8);
			dst[3] = (byte)((fourCC & 0x000000ff));
		}

        /// <summary>
		/// FourCC
		/// </summary>
		public FOURCC FourCC {
			get { return mFourCC; }
        }
		/// <summary>
		/// Stream position of this element's ID; a chunk's data starts 8 bytes later, after the ID
		/// and the 32-bit size.
		/// </summary>
		protected long mOffset;
		protected FOURCC mFourCC;
        //Windowsファイルストリーム
		protected Stream mRiffStream;
		/// <summary>
		/// Size field from the header, counting the bytes after it for a chunk, or from the list
		/// type onward for a list.
		/// </summary>
		protected UInt32 mSize;

		/// <summary>
		/// RIFFストリーム（先頭位置へシーク）
		/// </summary>
		public Stream RiffStream {
			get {
				// Each access seeks the shared stream to this element's ID; RiffStreamNoSeek hands
				// it over at its current position instead.
				mRiffStream.Seek(mOffset, SeekOrigin.Begin);
				return mRiffStream;
			}
		}

		public Stream RiffStreamNoSeek {
			get { return mRiffStream; }
		}

        public string RiffStreamName
        {
            get
            {
                // The stream must be a FileStream, as RiffFile.OpenFile creates; any other stream
                // type makes the cast throw InvalidCastException.
                FileStream fs = (FileStream)mRiffStream;
                return (fs.Name);
            }
        }

		/// <summary>
		/// RIFFサイズ
		/// </summary>
		public UInt32 Size {
			get { return mSize; }
		}
	}

	public class RiffChunk : Riff
	{
		/// <summary>
		/// メンバ
		/// </summary>
		private byte[] mData;
		/// <summary>
		/// Unmanaged copy of the payload made by ReadGlobal; while it is non-zero, Read, ReadInto
		/// and ReadGlobal throw until FreeGlobal resets it.
		/// </summary>
		private IntPtr mHGlobal;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RiffChunk(Stream stream, FOURCC fourCC)
		{
			// Offset and size keep their default zero until Decord reads the header.
			mRiffStream = stream;
			mFourCC = fourCC;
			mHGlobal = IntPtr.Zero;
		    mData = null;
        }

		/// <summary>
		/// シリアライズ
		/// </summary>
		public void Decord(Boolean moviFlg)
		{
			// チャンクのシリアライズ
			mRiffStream.Seek(-8, SeekOrigin.Current);
			// The caller has just read this chunk's ID and size, so stepping back 8 bytes lands on
			// the chunk start, which becomes mOffset.
			mOffset = mRiffStream.Position;
			
			//FourCC読み込み
			byte[] FourCC = new byte[FOURCC_LEN];
			mRiffStream.Read(FourCC, 0, FOURCC_LEN);
			FOURCC fourCC = FourCC;
			mFourCC = fourCC;

			byte[] iSize = new byte[4];		//サイズのバッファ
			mRiffStream.Read(iSize, 0, 4);	//ファイルからバイトデータ読み込み
			// BitConverter uses host byte order, which on little-endian machines matches the
			// little-endian RIFF size field.
			UInt32 size = BitConverter.ToUInt32(iSize, 0);
			mSize = size;
            // サイズがファイルを超える場合
			if (mRiffStream.Length < mRiffStream.Position + size) {
				// An oversized chunk leaves the stream just after its 8-byte header and keeps the
				// oversized mSize, which IsSizeWithinStream later rejects.
				return;
			}

			// 動画データの場合512バイト単位までスキップ
			if (fourCC.ToString() == "00dc" || fourCC.ToString() == "01wb") {
				// Rounds the data end up to a multiple of 512: data ending at 1100 gives (1100 +
				// 511) & ~511 = 1536, and an end already at 1536 stays there.
				long position = ((mRiffStream.Position + size + 511) & ~511);
				mRiffStream.Seek(position, SeekOrigin.Begin);
			}
			//それ以外は１バイト単位でサイズ分スキップ
			else {
			// Skips the data, then consumes zero padding bytes; the loop also ends at end of
			// stream, where ReadByte returns -1.
			mRiffStream.Seek(size, SeekOrigin.Current);
				while (mRiffStream.ReadByte() == 0) ;
				// The loop consumed one non-zero byte, the first byte of the next ID, so step back
				// onto it.
				mRiffStream.Seek(-1, SeekOrigin.Current);
			}
        }

		/// <summary>
		/// データ読み込み
		/// </summary>
		public UInt32 Read()
		{
			uint read = 0;
			try
			{
				// All chunks of a file share this stream, so the lock keeps this seek and read
				// from interleaving with another Read or ReadInto on the same stream.
				lock (this.mRiffStream)
				{
					//メモリの割り当てがされているのかを確認
					if (this.mHGlobal != IntPtr.Zero)
					{
						throw new MemberAccessException("HGLOBAL handle is already in use");
					}
					// サイズチェック
					if (this.mSize <= 0)
					{
						// mSize is unsigned, so this test catches only zero.
						return 0;
					}
					if (!IsSizeWithinStream())
					{
						return 0;
					}
					//メモリとして割り当てたバイトのバッファー変数に代入する
					mData = new byte[this.mSize];
					//ファイルの読み込み開始位置をファイルの先頭からの相対位置に設置
					mRiffStream.Seek(this.mOffset + 8, SeekOrigin.Begin);
					//読み込んだファイルストリームから現在の座標が正しく割り当てられているかを確認
					if (this.mRiffStream.Position != (this.mOffset + 8))
					{
						return 0;
					}
					//ファイルストリームからサイズ分をバッファー変数に読み込む
					read = (uint)mRiffStream.Read(mData, 0, (int)this.mSize);
					// Returns the count Stream.Read delivered, which can be less than mSize; the
					// payload stays in Data until Free.
					return read;
				}
			}
			catch (IOException e)
			{
				// I/O failures are printed to the console and give 0, the same result as a
				// rejected size.
				System.Console.WriteLine("{0}{1}", e.GetType().Name, e.Message);
				return 0;
			}
		}

		/// <summary>
		/// データ読み込み
		/// </summary>
        public UInt32 ReadInto(ref byte[] mem)
		{
			uint read = 0;
            //メモリの割り当てがされているのかを確認
            try
            {
                // Fills a caller-owned buffer instead of Data; mem must hold at least mSize bytes,
                // and the reference itself is not replaced.
                if (mem == null)
                {
                    return 0;
                }
                lock (this.mRiffStream)
                {
                    //errorNumの最大数が3
                    int errorNum = 3;
                    // The size test runs at most four times (errorNum 3, 2, 1, 0). Nothing in the
                    // loop changes mSize, so a zero size leaves errorNum at -1 and returns 0,
                    // while a non-zero size breaks on the first pass.
                    do
                    {
                        if (this.mHGlobal != IntPtr.Zero)
						{
							throw new MemberAccessException("HGLOBAL handle is already in use");
                        }
                        // サイズチェック
                        if (this.mSize != 0)
                        {
                            break;
                        }
                        //errorNumが0になるまでループし、サイズが0の場合リターンする。
                        errorNum--;
                    } while (errorNum >= 0);

                    if (errorNum < 0)
                    {
                        return 0;
                    }
                    // A 600-byte chunk with a 512-byte buffer returns 0 without reading.
                    if (!IsSizeWithinStream() || this.mSize > mem.Length)
                    {
                        return 0;
                    }
                    //ファイルの読み込み開始位置をファイルの先頭からの相対位置に設置
                    mRiffStream.Seek(this.mOffset + 8, SeekOrigin.Begin);

                    //読み込んだファイルストリームから現在の座標が正しく割り当てられているかを確認
                    if (this.mRiffStream.Position != (this.mOffset + 8))
                    {
                        return 0;
                    }

                    //ファイルストリームからサイズ分をバッファー変数に読み込む
                    read = (uint)mRiffStream.Read(mem, 0, (int)this.mSize);
                    return read;
                }
            }
            catch (IOException e)
            {
                System.Console.WriteLine("{0}{1}", e.GetType().Name, e.Message);
                return 0;
            }
        }

        /// <summary>
        /// データ読み込み
        /// </summary>
        public IntPtr ReadGlobal()
		{
			//メモリの割り当てがされているのかを確認
			if (this.mHGlobal != IntPtr.Zero)
			{
				throw new MemberAccessException("HGLOBAL handle is already in use");
			}
			// No lock or IOException handler is used here, so I/O exceptions reach the caller.
			if (!IsSizeWithinStream())
			{
				return IntPtr.Zero;
			}
			//メモリとして割り当てたバイトのバッファー変数mDataに代入する
			byte[] mData = new byte[this.mSize];

			//メモリ割り当てメモリのサイズを指定
			IntPtr mHGlobal = Marshal.AllocHGlobal((int)mSize);

			//ファイルの先頭からの相対位置に読み込み位置を移動
			mRiffStream.Seek(this.mOffset + 8, SeekOrigin.Begin);
			//ファイルストリームからサイズ分のデータを読む
			mRiffStream.Read(mData, 0, (int)this.mSize);
			//読み込んだデータを割り当てたメモリへコピーする
			Marshal.Copy(mData, 0, mHGlobal, (int)this.mSize);

			// The payload went into a local array, so Data is not set; only the unmanaged copy is
			// kept, and FreeGlobal must be called before another read on this chunk.
			this.mHGlobal = mHGlobal;

			return mHGlobal;
		}

		/// <summary>
		/// チャンクサイズがストリームの残りに収まるかを確認
		/// </summary>
		private bool IsSizeWithinStream()
		{
			// The first bound keeps the (int) casts in the reads non-negative; the second counts
			// the bytes after the 8-byte header: with Length 1000 and mOffset 900, 92 bytes fit
			// and 93 are rejected.
			return this.mSize <= int.MaxValue &&
				this.mSize <= mRiffStream.Length - (this.mOffset + 8);
		}

		/// <summary>
		/// メモリ開放
		/// </summary>
		public void Free()
		{
			// Drops the reference so the garbage collector can reclaim the array; Data then
			// returns null.
			if (mData != null)
			{
				mData = null;
			}
		}

        /// <summary>
        /// メモリ開放
        /// </summary>
        public void FreeGlobal()
		{
			if (mHGlobal != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(mHGlobal);
			}
			// Resetting to zero makes a second call harmless and lets the read methods run again.
			mHGlobal = IntPtr.Zero;
		}

        /// <summary>
        /// 読み込んだチャンクデータ
        /// </summary>
        public byte[] Data {
			get { return mData; }
		}

		public IntPtr HGlobal {
			get { return mHGlobal; }
		}
	}

	public class RiffList : Riff, IDisposable
	{
        /// <summary>
        /// List type read after the LIST ID and size, such as movi or INFO.
        /// </summary>
        protected FOURCC mListType;
        /// <summary>
        /// Non-LIST entries in the order met; nested lists go to mListChildList.
        /// </summary>
        protected List<RiffChunk> mListChild;
        protected List<RiffList> mListChildList;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RiffList()
		{
			mListChild = new List<RiffChunk>();
			mListChildList = new List<RiffList>();
		}

		public RiffList(Stream stream, FOURCC fourCC, FOURCC listFourCC)
		{
			mRiffStream = stream;
			mFourCC = fourCC;
			mListType = listFourCC;
			mListChild = new List<RiffChunk>();
			mListChildList = new List<RiffList>();
		}

		public void Dispose()
		{
			// Disposes nested lists depth-first and then empties mListChildList; mListChild is
			// left as it is.
			foreach (RiffList riffList in mListChildList) {
				riffList.Dispose();
			}
			mListChildList.Clear();
		}

		/// <summary>
		/// Info情報のシリアライズ
		/// </summary>
		public bool DecordInfo()
		{
			// The stream must sit just after this list's ID, size and type. offset is where the
			// type starts, which is where the size count begins: a list at 0 has offset 8 and,
			// with size 100, ends at 108.
			long offset = mRiffStream.Position - 4;

			// LISTに戻りシリアライズ開始
			mRiffStream.Seek(-12, SeekOrigin.Current);
			FOURCC fourCC;
			// hdrl_LIST
			byte[] id = new byte[FOURCC_LEN];				//FourCCのバッファ
			mRiffStream.Read(id, 0, FOURCC_LEN);
			fourCC = id;
			mFourCC = fourCC;
            byte[] size = new byte[4];              //サイズのバッファ
            mRiffStream.Read(size, 0, 4);           //ファイルからバイトデータ読み込み
			UInt32 sizenum = BitConverter.ToUInt32(size, 0);
			mSize = sizenum;

			mRiffStream.Read(id, 0, FOURCC_LEN);				//リストタイプ読み込み
			FOURCC listType = id;

			do {
				// Tested once per entry, so a cancel takes effect between entries; a found INFO
				// list also returns true.
				if (CommonData.OpenCancel) {
					return true;
				}
				// FOURCC & size
				mRiffStream.Read(id, 0, FOURCC_LEN);				//FourCC読み込み
				fourCC = id;
				mRiffStream.Read(size, 0, 4);			//サイズ読み込み
				sizenum = BitConverter.ToUInt32(size, 0);
				// LIST
				if (fourCC == "LIST") {
					// A type other than INFO is not descended into, so the loop carries on with
					// that list's contents as if they were entries of this list.
					mRiffStream.Read(id, 0, FOURCC_LEN);			//リストタイプ読み込み
					listType = id;
					if (listType == "INFO") {
						// The child rereads the 12 bytes just consumed and decodes the INFO
						// entries; the scan of this list ends there.
						RiffList riffList = new RiffList(mRiffStream, fourCC, listType);
						mListChildList.Add(riffList);
						riffList.DecordInfo();
						return true;
					}
				}
				else {
					// The chunk steps back over the 8 header bytes read here, records itself and
					// seeks past its data.
					RiffChunk riffList = new RiffChunk(this.mRiffStream, fourCC);
					mListChild.Add(riffList);
					riffList.Decord(false);
				}
			} while ( (mRiffStream.Position + 1 < mRiffStream.Length) && ((mRiffStream.Position - offset) < this.mSize) );
			// Reached when fewer than two bytes remain or the position passes offset + mSize
			// without an INFO list.
			return false;
		}

		/// <summary>
		/// シリアライズ
		/// </summary>
		public bool Decord(Boolean moviFlg)
		{
			// olm is true while walking a movi list's contents and is handed to each entry.
			Boolean olm = moviFlg;
			long offset = mRiffStream.Position - 4;

			// LISTに戻りシリアライズ開始
			mRiffStream.Seek(-12, SeekOrigin.Current);
			FOURCC fourCC;
			// hdrl_LIST
			byte[] id = new byte[FOURCC_LEN];				//FourCCのバッファ
			mRiffStream.Read(id, 0, FOURCC_LEN);
			fourCC = id;
			mFourCC = fourCC;
			byte[] size = new byte[4];				//サイズのバッファ
			mRiffStream.Read(size, 0, 4);			//ファイルからバイトデータ読み込み
			UInt32 sizenum = BitConverter.ToUInt32(size, 0);
			mSize = sizenum;

			mRiffStream.Read(id, 0, FOURCC_LEN);				//リストタイプ読み込み
			FOURCC listType = id;

			do {
				// A cancel returns true, which each enclosing Decord passes straight up.
				if (CommonData.OpenCancel) {
					return true;
				}
				// FOURCC & size
				mRiffStream.Read(id, 0, FOURCC_LEN);				//FourCC読み込み
				fourCC = id;
				// movi以降の場合
				if (olm) {
					// movi以降の場合		foucc = 動画	foucc = 空白
					Boolean work = false;
					// Searches for an ID at 512-byte boundaries. An unknown ID sets work and jumps
					// ahead; an ID read at 1024 leaves the stream at 1028, which rounds to 1536. A
					// known ID ends the search at once if no jump was made; after a jump only 05fp
					// ends it, and other known IDs are jumped over. Reaching the end of the stream
					// returns false.
					while (true) {
						if (fourCC.ToString() != "99aa" &&
							fourCC.ToString() != "05fp" &&
							fourCC.ToString() != "04ka" &&
							fourCC.ToString() != "03gp" &&
							fourCC.ToString() != "02ut" &&
							fourCC.ToString() != "01wb" &&
							fourCC.ToString() != "00dc") {
							work = true;
							long position = ((mRiffStream.Position + 511) & ~511);
							mRiffStream.Seek(position, SeekOrigin.Begin);
							if (mRiffStream.Position >= mRiffStream.Length) {
								return false;
							}
							mRiffStream.Read(id, 0, FOURCC_LEN);			//FourCC読み込み
							fourCC = id;
						}
						else {
							if (!work || fourCC.ToString() == "05fp") {
								break;
							}
							long position = ((mRiffStream.Position + 511) & ~511);
							mRiffStream.Seek(position, SeekOrigin.Begin);
							if (mRiffStream.Position >= mRiffStream.Length) {
								return false;
							}
							mRiffStream.Read(id, 0, FOURCC_LEN);			//FourCC読み込み
							fourCC = id;
						}
					}
				}
				// The size is read but not used to advance; the new chunk or list rereads its own
				// header.
				mRiffStream.Read(size, 0, 4);			//サイズ読み込み
				sizenum = BitConverter.ToUInt32(size, 0);
				// LIST
				if (fourCC == "LIST") {
					mRiffStream.Read(id, 0, FOURCC_LEN);			//リストタイプ読み込み
					listType = id;
					// moviの場合
					if (listType.ToString() == "movi") {
						// Only a movi list turns the aligned search on for its entries; any other
						// list type turns it off.
						olm = true;
					}
					//それ以外
					else {
						olm = false;
					}
					RiffList riffList = new RiffList(this.mRiffStream, fourCC, listType);
					mListChildList.Add(riffList);
					// A nested list walks to its own end; true from it means a cancel, which stops
					// this walk as well.
					if (riffList.Decord(olm)) {
						return true;
					}
				}
				else {
					RiffChunk riffList = new RiffChunk(this.mRiffStream, fourCC);
					mListChild.Add(riffList);
					riffList.Decord(olm);
				}
			} while ( (mRiffStream.Position + 1 < mRiffStream.Length) && ((mRiffStream.Position - offset) < this.mSize) );
			return false;
		}

		public FOURCC FCCListType
        {
			get { return mListType; }
        }

		public List<RiffChunk> Child
        {
			get { return mListChild; }
        }

		public List<RiffList> ChildList
        {
			get { return mListChildList; }
        }
    }

	public class RiffFile : RiffList
	{
		private FOURCC mRiffFileType;
		private Thread mDecordThread;

		/// <summary>
		/// Set by OpenFile and cleared by CloseFile; Decord, DecordInfo, Join, Abort and CloseFile
		/// do nothing while it is false.
		/// </summary>
		public bool mFileOpend;
		/// <summary>
		/// Set only after a full Decord pass on the worker thread; an info pass leaves it false, so
		/// DecordCancel still joins that thread.
		/// </summary>
		public bool mEndTh;
        public string mFileName;

        /// <summary>
		/// コンストラクタ
		/// </summary>
		public RiffFile() 
		{
			this.mFileOpend = false;
			mListChild = new List<RiffChunk>();
			mListChildList = new List<RiffList>();
        }

        /// <summary>
        /// オープン
        /// </summary>
		public bool OpenFile(string fileName) 
		{
			// Clears a cancel left by an earlier DecordCancel, so the new walk is not stopped at
			// its first entry.
			CommonData.OpenCancel = false;
			// Opens read-only; a missing file throws from the FileStream constructor instead of
			// returning false.
			this.mRiffStream = new FileStream(fileName, 
						  FileMode.Open, FileAccess.Read);
			// An empty file is rejected, and its stream closed, before the header is read.
			if (this.mRiffStream == null || this.mRiffStream.Length == 0) {
				if (this.mRiffStream != null) this.mRiffStream.Close();
				return false;
			}

			this.mFileName = fileName;

			byte[] id = new byte[FOURCC_LEN];				//FourCCのバッファ
			this.mRiffStream.Read(id, 0, FOURCC_LEN);
			this.mFourCC = id;

			// Compared as ASCII through the FOURCC string operator; a non-RIFF file has its stream
			// closed before FormatException is thrown.
			if (this.mFourCC != "RIFF") {
				this.mRiffStream.Close();
				throw new System.FormatException("It is not a RIFF format file.");
			}

			byte[] size = new byte[4];				//サイズのバッファ
			this.mRiffStream.Read(size, 0, 4);		//ファイルからバイトデータ読み込み
			this.mSize = BitConverter.ToUInt32(size, 0);

			this.mRiffStream.Read(id, 0, FOURCC_LEN);		//ファイルタイプ読み込み
			this.mRiffFileType = id;

			// mOffset 0 marks the RIFF header; DecordThreadFunc seeks to mOffset + 12, just past
			// it.
			this.mOffset = 0;
			this.mFileOpend = true;
			this.mEndTh = false;

			return true;
		}

        /// <summary>
        /// クローズ
        /// </summary>
		public void CloseFile() 
		{
			if (mFileOpend) {
				// Entries are removed without calling Dispose, and then the stream they all share
				// is closed.
				this.mListChild.Clear();
				this.mListChildList.Clear();
				//ファイルのストリームを解放
				this.mFileOpend = false;
				this.mRiffStream.Close();
			}
		}

		/// <summary>
		/// シリアライズキャンセル
		/// </summary>
        public void DecordCancel() {
			// Walkers test this flag at every entry, so setting it first lets the join below
			// return soon; the join is skipped once a full Decord has finished.
			CommonData.OpenCancel = true;
			if (!mEndTh) {
				this.Join();
			}

			if (mFileOpend) {
				this.CloseFile();
			}
		}

		/// <summary>
		/// infoのシリアライズ
		/// </summary>
		public void DecordInfo()
		{
			if (this.mFileOpend) {
				// Each call starts a new thread and replaces mDecordThread, so Join and Abort act
				// on the latest one; the info pass keeps normal priority.
				mDecordThread = new Thread(new ParameterizedThreadStart(this.DecordThreadFunc));
				mDecordThread.Start("info");
			}
		}

		/// <summary>
		/// シリアライズ
		/// </summary>
		public void Decord()
		{
			if (this.mFileOpend) {
				mDecordThread = new Thread(new ParameterizedThreadStart(this.DecordThreadFunc));
				mDecordThread.Priority = ThreadPriority.Highest;
				// No argument is passed, so DecordThreadFunc takes the full-walk branch.
				mDecordThread.Start();
			}
		}

		/// <summary>
		/// 中断
		/// </summary>
		public void Abort()
		{
			if (this.mFileOpend &&
                mDecordThread != null) {
				// Ends the worker without setting mEndTh.
				this.mDecordThread.Abort();
			}
		}

		/// <summary>
		/// 終了
		/// </summary>
		public void Join()
		{
			if (this.mFileOpend &&
				mDecordThread != null) {
				this.mDecordThread.Join();
			}
		}

        /// <summary>
        /// シリアライス用スレッド
        /// </summary>
		void DecordThreadFunc(object data) {
			// Puts the stream just past the 12-byte RIFF header, as the walkers require; they step
			// back 12 and reread it as the root list's header, so the root's offset becomes 8.
			this.mRiffStream.Seek(this.mOffset + 12, SeekOrigin.Begin);
			if (data != null && data.ToString() == "info") {
				// base is needed because RiffFile.DecordInfo hides the list walker with this
				// thread launcher.
				base.DecordInfo();
			}
			else {
				// Resolves to RiffList.Decord(bool), since RiffFile.Decord takes no arguments;
				// mEndTh is set even when the walk stopped on a cancel or at end of stream.
				this.Decord(false);
				this.mEndTh = true;
			}
		}
    }

}
