using System;
using System.Windows.Forms;

namespace evveno.NewsLook.Worker
{
	public class UUCodec
	{
		public UUCodec()
		{
		}

		/// <summary>
		/// Turns each 4 characters into 3, with no length character. The length must be a multiple
		/// of 4, or Substring throws.
		/// </summary>
		public string uuDecode(string sBuffer)
		{
			string sReturn = string.Empty;
			int iBufferLength  = sBuffer.Length ;
			for (int i=1; i <= iBufferLength; i+=4)
			{
				sReturn += Convert.ToString((Char)((Convert.ToChar(sBuffer.Substring(i-1,1))-32) * 4 +(Convert.ToChar(sBuffer.Substring(i,1))-32)/16));
				// 32 is a multiple of 16 (and of 4 below), so taking the remainder before removing
				// the 32 offset leaves the same low bits.
				sReturn += Convert.ToString((Char)(Convert.ToChar(sBuffer.Substring(i,1))%16*16+(Convert.ToChar(sBuffer.Substring(i+1,1))-32)/4));
				sReturn += Convert.ToString((Char)(Convert.ToChar(sBuffer.Substring(i+1,1))%4*64 +Convert.ToChar(sBuffer.Substring(i+2,1))-32));
			}
			return sReturn;
		}

		/// <summary>
		/// Each line starts with a byte count, then groups of 4 characters give 3 bytes. For
		/// example, "#0V%T" has count '#' (35-32=3) and groups 16, 54, 5, 52, which decode to
		/// "Cat".
		/// </summary>
		public byte[] Decode(string encoded)
		{
			//the encoded stuff has '\r'; what should we do with them?
			//I have decided just to delete them for now.
			string line = encoded.Replace("\r" ,"");

			//while encoded is of the form "asdfasdf\r\nasdfasdf\r\nasdfasdf"
			string[] lines = line.Split('\n');

			//store the result as its ascii values as bytes
			byte[] binary = new byte[encoded.Length];
			int binaryI=0;
			
			char c32,cbackquote;

			c32 = Convert.ToChar(32);
			// After the 32 offset is removed, a backquote (96) becomes 64; uuencode uses it in
			// place of a space for zero.
			cbackquote = Convert.ToChar(64);

			//for every line in encoded...
			foreach (string encodedLine in lines)
				if (encodedLine.Length >= 2) //otherwise whoah nelly
			{
				// Masking to 6 bits makes a backquote count mean zero bytes, so the end line adds
				// nothing.
				int lineEnd = binaryI + ((encodedLine[0] - 32) & 0x3F); //the length character: the bytes this line holds
				//we can do four bytes at a time...
				for ( int i=1; i<encodedLine.Length; i+=4)
				{
					char[] chars = new char[4];

					//we need four chars, and adjust for uuencode
					for ( int j=0; j<4; j++)
						if (i+j<encodedLine.Length)
					{
						chars[j] = encodedLine[i+j];
						chars[j] = Convert.ToChar(chars[j] - c32);
						if (chars[j] == cbackquote)
							chars[j] = Convert.ToChar(0);
					}
					else chars[j] = Convert.ToChar(0);
						
					//here comes the magic... 24 bits into 3 bytes
					char[] ascii = new char[3];
					int j2=0;
					try{
						ascii[0] = Convert.ToChar(((chars[0] & 0x3F) <<2) + ((chars[1] & 0x30) >> 4));
						j2=1;
						ascii[1] =  Convert.ToChar(((chars[1] & 0xF) << 4) + ((chars[2] & 0x3C) >> 2)) ;
						j2=2;
						ascii[2] =  Convert.ToChar(((chars[2] & 0x3) << 6) + (chars[3] & 0x3F));
						j2=3;
					}
					catch (Exception exc)
					{
						string message = "uuDecode: " + j2.ToString() + "\r\n" +
							"chars: " + chars[0].ToString() + "\t" + Convert.ToInt32(chars[0]) +
							"\r\n" + chars[1].ToString() + "\t" + Convert.ToInt32(chars[1]) +
							"\r\n" + chars[2].ToString() + "\t" + Convert.ToInt32(chars[2]) +
							"\r\n" + chars[3].ToString() + "\t" + Convert.ToInt32(chars[3]) ;
						Logger.Log(message, exc, LoggerType.Exceptions);
					}

					// If the conversion above failed, the unset slots are still '\0' and are
					// written as zero bytes.
					binary[binaryI] = (byte)ascii[0];
					binaryI++;
					binary[binaryI] = (byte)ascii[1];
					binaryI++;
					binary[binaryI] = (byte)ascii[2];
					binaryI++;

				}
				// Drops the padding of the last group. binaryI is a running total across lines, so
				// each line trims only its own tail.
				binaryI = Math.Min(binaryI, lineEnd);
			}
			//take the section of the byte representation of the string that contains the
			//encoded file
			byte[] result = new byte [binaryI];
			for (int i=0; i<binaryI; i++)
				result[i] = binary[i];
			return result;
		}

		/// <summary>
		/// Pads with spaces to a multiple of 3, with no length character or line breaks. "Cat"
		/// gives "0V%T", and zero bits give a space, not a backquote.
		/// </summary>
		public string  uuEncode(string sBuffer)
		{
			string sReturn = string.Empty;
			string s;
			if (sBuffer.Length % 3 !=0)
			{
				s = new string(' ',3- sBuffer.Length % 3 );
				sBuffer += s;
			}
			
			int iBufferLength  = sBuffer.Length ;
			
			for (int i=1; i <= iBufferLength; i+=3)
			{
				sReturn += Convert.ToString((Char)(Convert.ToChar(sBuffer.Substring(i-1,1))/4 +32));
				sReturn += Convert.ToString((Char)(Convert.ToChar(sBuffer.Substring(i-1,1))%4*16 + Convert.ToChar(sBuffer.Substring(i,1))/16 +32));
				sReturn += Convert.ToString((Char)(Convert.ToChar(sBuffer.Substring(i,1))%16*4 + Convert.ToChar(sBuffer.Substring(i+1,1))/64 +32));
				sReturn += Convert.ToString((Char)(Convert.ToChar(sBuffer.Substring(i+1,1))%64 +32));
			}
			return sReturn;
		}
	}
}
