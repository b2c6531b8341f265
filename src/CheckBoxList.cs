namespace DriveRecorderViewer
{
    /// <summary>
    /// 検索条件のフラグ(1ビットずつ)
    /// </summary>
    public class CheckBoxList
    {
        /// <summary>
        /// Each flag is one bit, so conditions combine with bitwise OR.
        /// </summary>
        public const byte FlagSpeed = 0x01;     //速度
        public const byte FlagPowerFR = 0x02;   //前後の加速度
        public const byte FlagPowerLR = 0x04;   //左右の加速度
        public const byte FlagPowerUD = 0x08;   //上下の加速度
    }
}
