/*
 * Holds up to ten mark points in each of four groups (auto, manu, orbis and radar), each stored as
 * parallel arrays of counter, display string and enable flag, with one entry per slot. The
 * constructor allocates every array at length ten and then calls Clear. The same object is emptied
 * with Clear before MakerFileOpen refills it, so a counter of 0 always means an unused slot.
 */
using System;
namespace DriveRecorderViewer
{
    public class MarkData
    {
        public bool[] autoTsEnable;                           //!< 自動マーキング有効フラグ
        public bool[] manuTsEnable;                           //!< 手動マーキング有効フラグ
        public System.DateTime[] Ts;                          //!< マーキングされた時刻
        public uint[] autoTick;                               //!< マーキングされた時のTICK値
        public uint[] manuTick;                               //!< マーキングされた時のTICK値
        public string[] autoTimeStr;                          //!< マーキングされた時刻を表す文字列型
        public string[] manuTimeStr;                          //!< マーキングされた時刻を表す文字列型
        public bool[] orbisTsEnable;                          //!< ORBISマーキング有効フラグ
        public uint[] orbisTick;                              //!< ORBISマーキングされた時のTICK値
        public string[] orbisTimeStr;                         //!< マーキングされた時刻を表す文字列型

        public bool[] radarTsEnable;                          //!< Red Radarマーキング有効フラグ
        public uint[] radarTick;                              //!< Red Radarマーキングされた時のTICK値
        public string[] radarTimeStr;                         //!< マーキングされた時刻を表す文字列型

        public int[] mTsIndex;                                //!< マーキングされた時刻に対するmRiffChunkUtcのインデックス

        public MarkData()
        {

            this.autoTick = new uint[10];
            this.manuTick = new uint[10];
            this.autoTimeStr = new string[10];
            this.manuTimeStr = new string[10];
            this.Ts = new DateTime[10];
            this.autoTsEnable = new bool[10];
            this.manuTsEnable = new bool[10];
            this.mTsIndex = new int[10];

            this.orbisTick = new uint[10];
            this.orbisTimeStr = new string[10];
            this.orbisTsEnable = new bool[10];

            this.radarTick = new uint[10];
            this.radarTimeStr = new string[10];
            this.radarTsEnable = new bool[10];
            this.Clear();

        }
        /// <summary>
        /// Counters go back to 0, strings to null, flags to false and mTsIndex to 0, matching how
        /// MakerFileOpen skips zero counters.
        /// </summary>
        public void Clear()
        {
            // Every array is indexed 0 to 9, so this bound has to match the length of ten used in
            // the constructor.
            for (int i = 0; i < 10; i++)
            {
                this.autoTick[i] = 0;
                this.manuTick[i] = 0;
                this.mTsIndex[i] = 0;
                this.autoTsEnable[i] = false;
                this.manuTsEnable[i] = false;
                this.autoTimeStr[i] = null;
                this.manuTimeStr[i] = null;
                this.orbisTick[i] = 0;
                this.orbisTimeStr[i] = null;
                this.orbisTsEnable[i] = false;

                this.radarTick[i] = 0;
                this.radarTimeStr[i] = null;
                this.radarTsEnable[i] = false;
            }

        }
    }
}
