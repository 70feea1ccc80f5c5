/*
 * Stores a zero-terminated UTF-8 string in the fixed-size byte buffer inherited from ByteArray.
 * Reading stops at the first zero byte, and writing truncates the text to fit and ends it with a
 * zero byte, one byte being kept in reserve for it.
 */
using System;
using System.Text;
using QUADETOR.Structures;

namespace QUADETOR.Types
{
	public class QuadetorString : ByteArray
	{	
		public QuadetorString(ByteArray structure)
		{
			// Uses the buffer returned by structure.bytes instead of allocating one, after
			// resetting the structure's read counter.
			structure.counter = 0;
			this._bytes = structure.bytes;
		}
		public QuadetorString(int LengthMax)
		{
			this._bytes = new byte[LengthMax];
		}
		/// <summary>Длина строки без нулевого символа в конце</summary>
		public int LengthActual
		{
			get
			{
				// Counts decoded characters, which can be fewer than bytes for multi-byte UTF-8
				// text.
				return this.Value.Length;
			}
		}
		/// <summary>Максимальная длина строки, которая может поместиться</summary>
		public int LengthMaximal
		{
			get
			{
				//одно отведено для нуля в конце строки
				return this.bytes.Length - 1;
			}
		}
		/// <summary>Строка, в формате UTF8</summary>
		public string Value
		{
			get
			{
				int length = this.bytes.Length;
				int i = 0;
				for (; i < length; i++)
				{
					if (this.bytes[i] == (byte)0x00)
						break;
				}

				// Without a zero byte the whole buffer is decoded.
				return Encoding.UTF8.GetString(this.bytes, 0, i);
			}
			set
			{
				if (value == null)
					value = "";
				
				if (this.bytes == null)
				{
					ByteArray.Log.Fatal ("Value is null");
					return;
				}

				// Truncation counts characters, not bytes. A trailing space is encoded and then
				// overwritten with 0 to form the terminator, so "abcdef" in a 5-byte buffer
				// becomes "abcd" plus 0. If multi-byte characters still overflow, copying stops at
				// the buffer end and its last byte becomes 0. Bytes after the terminator keep
				// their old content.
				string result = value;
				if (value.Length > this.LengthMaximal)
				{
					ByteArray.Log.Info("String too long");
					result = result.Substring(0, this.LengthMaximal);
				}
				byte[] encoded = Encoding.UTF8.GetBytes(result+" ");
				encoded[encoded.Length-1] = 0x00;
				int count = Math.Min(encoded.Length, this.bytes.Length);
				for (int i=0; i < count; i++)
					this.bytes[i] = encoded[i];
				if (count < encoded.Length)
					this.bytes[count-1] = 0x00;
			}
		}
		public override string ToString()
		{
			return this.Value;
		}
	}
}
