/*
 * A single-byte Encoding in which byte value i stands for the character at index i of _alphabet,
 * so each char maps to one byte and back. Decoding indexes the string directly, while encoding
 * goes through a char-to-byte dictionary built on first use. Characters absent from the table
 * become the byte for '?', or a space cast to byte when '?' is absent. Every count method returns
 * its input count unchanged because the mapping is one to one.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MySites.Core
{
	public class Windows1251Encoding : Encoding
	{
		/// <summary>
		/// Built lazily by GetBytes; null until the first encode call.
		/// </summary>
		private Dictionary<char, byte> _reverseLookupDictionary;

		/// <summary>
		/// Position in this string is the byte value. Building the reverse map throws if any char
		/// appears twice, and GetChars indexes it directly with each byte.
		/// </summary>
		readonly string _alphabet =
			"\u0000\u0001\u0002\u0003\u0004\u0005\u0006\u0007\b\t\n\v\f\r\u000e\u000f\u0010\u0011\u0012\u0013\u0014\u0015\u0016\u0017\u0018\u0019\u001a\u001b\u001c\u001d\u001e\u001f !\"#$%&\'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007fЂЃ‚ѓ„…†‡€‰Љ‹ЊЌЋЏђ‘’“”•–—\u0098™љ›њќћџ\u00a0ЎўЈ¤Ґ¦§Ё©Є«¬\u00ad®Ї°±Ііґµ¶·ё№є»јЅѕїАБВГДЕЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯабвгдежзийклмнопрстуфхцчшщъыьэюя";




		public override int CodePage
		{
			get { return 1251; }
		}

		public override string WebName
		{
			get { return "windows-1251"; }
		}

		/// <summary>
		/// Maps each char to its position, cast to byte.
		/// </summary>
		private void BuildReverseLookupDictionary()
		{
			var chars = _alphabet.ToCharArray();
			var reverseLookupDictionary = new Dictionary<char, byte>();

			for (var i = 0; i < chars.Length; i++)
			{
				reverseLookupDictionary.Add(chars[i], (byte)i);
			}
			// Published only once filled, so another thread sees either no map or a whole one.
			_reverseLookupDictionary = reverseLookupDictionary;
		}

		/// <summary>
		/// One byte per char, so the count is returned after the range checks. An index equal to
		/// the array length passes only when count is 0.
		/// </summary>
		public override int GetByteCount(char[] chars, int index, int count)
		{
			if (chars == null)
				throw new ArgumentNullException("chars");
			if (index < 0 || index >= chars.Length && count != 0)
				throw new ArgumentOutOfRangeException("index");
			if (count < 0 || count + index > chars.Length)
				throw new ArgumentOutOfRangeException("count");

			return count;
		}

		/// <summary>
		/// Writes one byte per char starting at byteIndex and returns charCount. The target must
		/// have charCount free slots from byteIndex onward.
		/// </summary>
		public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
		{
			if (chars == null)
				throw new ArgumentNullException("chars");
			if (bytes == null)
				throw new ArgumentNullException("bytes");
			if (charIndex < 0 || charIndex >= chars.Length && charCount > 0)
				throw new ArgumentOutOfRangeException("chars");
			if (charCount < 0 || charCount + charIndex > chars.Length)
				throw new ArgumentOutOfRangeException("charCount");
			if (byteIndex < 0 || byteIndex >= bytes.Length && charCount > 0)
				throw new ArgumentOutOfRangeException("byteIndex");
			if (byteIndex + charCount > bytes.Length)
				throw new ArgumentException("Resulting bytes array does not have enough capacity from byteIndex to the end of the array to accommodate the resulting bytes.", "bytes");

			if (_reverseLookupDictionary == null)
				BuildReverseLookupDictionary();

			// Fallback byte for characters outside the table.
			var unknownChar = _reverseLookupDictionary.ContainsKey('?') ? _reverseLookupDictionary['?'] : (byte)' ';

			for (var i = 0; i < charCount; i++)
			{
				var bIdx = byteIndex + i;
				var currentChar = chars[charIndex + i];
				// The lookup yields an int so that -1 can mark a miss, which no byte value can be.
				// Example: a char at table position 65 encodes to byte 65.
				var alphabetIndex = _reverseLookupDictionary.ContainsKey(currentChar) ? _reverseLookupDictionary[currentChar] : -1;

				if (alphabetIndex == -1)
				{
					bytes[bIdx] = unknownChar;
					continue;
				}

				bytes[bIdx] = (byte)alphabetIndex;
			}

			return charCount;
		}

		/// <summary>
		/// Same one-to-one rule as GetByteCount.
		/// </summary>
		public override int GetCharCount(byte[] bytes, int index, int count)
		{
			if (bytes == null)
				throw new ArgumentNullException("bytes");
			if (index < 0 || index >= bytes.Length && count > 0)
				throw new ArgumentOutOfRangeException("index");
			if (count < 0 || index + count > bytes.Length)
				throw new ArgumentOutOfRangeException("count");

			return count;
		}

		public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
		{
			if (bytes == null)
				throw new ArgumentNullException("bytes");
			if (chars == null)
				throw new ArgumentNullException("chars");
			if (byteIndex < 0 || byteIndex >= bytes.Length && byteCount > 0)
				throw new ArgumentOutOfRangeException("bytes");
			if (byteCount < 0 || byteIndex + byteCount > bytes.Length)
				throw new ArgumentOutOfRangeException("byteCount");
			if (charIndex < 0 || charIndex >= chars.Length && byteCount > 0)
				throw new ArgumentOutOfRangeException("charIndex");
			if (charIndex + byteCount > chars.Length)
				throw new ArgumentException("Resulting chars array does not have enough capacity from charIndex to the end of the array to accommodate the resulting characters.", "chars");

			// ToCharArray copies the string on every call; each byte then picks its char by
			// position.
			var srcAlphabet = _alphabet.ToCharArray();

			for (int i = 0; i < byteCount; i++)
			{
				chars[i + charIndex] = srcAlphabet[bytes[byteIndex + i]];
			}

			return byteCount;
		}

		/// <summary>
		/// Single-byte, so the maximum equals the input count; the same holds for GetMaxCharCount.
		/// </summary>
		public override int GetMaxByteCount(int charCount)
		{
			if (charCount < 0)
				throw new ArgumentOutOfRangeException("charCount");

			return charCount;
		}

		public override int GetMaxCharCount(int byteCount)
		{
			if (byteCount < 0)
				throw new ArgumentOutOfRangeException("byteCount");

			return byteCount;
		}
	}
}
