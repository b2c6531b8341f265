/*
 * Holds a four-character code as one 32-bit value with the first character in the highest byte,
 * and converts it to and from byte arrays, integers and ASCII strings. Equality, the hash code and
 * both pairs of operators compare that value. The string operators encode the text as ASCII and
 * reuse the byte-array conversion.
 */
using System;
using System.Text;

namespace DriveRecorderViewer
{

	/// <summary>
	/// FourCCクラス
	/// </summary>
	public class FOURCC
	{
		private uint fourCC;

		public override int GetHashCode()						
		{
			// Equal codes always give equal hashes, since the hash is the value itself
			// reinterpreted as int.
			return (int)fourCC;										//fourCCの値をintに代入して返却
		}

		public override bool Equals(Object o)
		{
			if (o == null) return false;
			// Compared by value, as GetHashCode and the operators are.
			return (o is FOURCC) && Equals((FOURCC)o);
		}

		public Boolean Equals(FOURCC rFourCC)
		{
			if ((Object)this == (Object)rFourCC) return true;	//同一参照なら等しい
			return fourCC == rFourCC.fourCC;					//自クラスのfourCCと値を比較
		}

		public static Boolean operator !=(FOURCC lFourCC, FOURCC rFourCC)
		{
			// Both operands must be non-null because their fields are read directly; == is defined
			// as the negation of this operator.
			if (lFourCC.fourCC != rFourCC.fourCC)
			{
				return true;
			}
			return false;
		}

		public static Boolean operator ==(FOURCC lFourCC, FOURCC rFourCC)
		{
			if (lFourCC != rFourCC)
			{
				return false;
			}
			return true;
		}

		public static Boolean operator !=(FOURCC lFourCC, String strFourCC)
		{														
			// The string must encode to at least four ASCII bytes; only the first four count, and
			// characters outside ASCII become '?'.
			byte[] byteFourCC = Encoding.ASCII.GetBytes(strFourCC);				//ASCll文字コードを使用しています。バイトの配列で返す
			if (lFourCC != (FOURCC)byteFourCC)
			{
				return true;
			}
			return false;
		}

		public static Boolean operator ==(FOURCC lFourCC, String strFourCC)
		{
			if (lFourCC != strFourCC)
			{
				return false;
			}
			return true;
		}

		public static implicit operator FOURCC(byte[] byteFourCC)							//FourCCにbyteFourCC　拡張型
		{
			// Needs at least four bytes and reads only the first four: {0x01,0x02,0x03,0x04} gives
			// 0x01020304.
			return new FOURCC {fourCC = (UInt32)((byteFourCC[0] << 24) |					//byteを24ビット左に移動
												 (byteFourCC[1] << 16) |					//byteを16ビット左に移動
												 (byteFourCC[2] << 8)  |					//byteを8ビット左に移動
												  byteFourCC[3] )};
		}

		public static implicit operator FOURCC(UInt32 dwFourCC)								//拡張型
		{
			return new FOURCC {fourCC = dwFourCC};
		}

		public UInt32 ToUint32()															//変数fourCCを符号なし整数型に置き換える
		{
			return this.fourCC;
		}

		public byte[] ToByteArray()															//byteに置き換える
		{
			// Reverses the byte-array conversion, highest byte first, so ToString yields the
			// characters in their original order.
			return new byte[]{ (byte)((fourCC & 0xff000000) >> 24),							//byte　配列格納する
							   (byte)((fourCC & 0x00ff0000) >> 16),							//And演算：ビットが立っている部分を1にします
							   (byte)((fourCC & 0x0000ff00) >> 8),							//shift　/　記号右→　ビットの移動
							   (byte)((fourCC & 0x000000ff))};								//キャスト：情報量の大きいデータ型を置き換えた時にどこまで表示するかを指示するため。
		}

		public override String ToString()
		{
			byte[] byteFourCC = this.ToByteArray();											//classのFourCCをそのまま使用している byte型の配列変数byteFourCCに代入
			// Bytes above 0x7F are not ASCII and decode to '?'.
			Char[] charFourCC = System.Text.Encoding.ASCII.GetChars(byteFourCC);			//char型の配列文字コード(ASCII)に変換
			StringBuilder str = new StringBuilder();

			foreach (char c in charFourCC)													//char型配列charFourCC使う
			{
				str.Append(c);
			}
			return str.ToString();															//文字列で返却
		}
	}
}
