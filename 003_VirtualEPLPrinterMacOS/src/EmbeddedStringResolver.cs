/*
 * Maps integer ids to strings stored in an embedded manifest resource and caches each result in a
 * concurrent dictionary. ResolveString tries the cache first and otherwise calls Decode. On first
 * use, Decode opens the resource under a lock on the cache, reads its header, and derives a stream
 * key from the static seed. For each request it seeks to an offset computed from the id, follows
 * redirect entries with a new id, and copies the entry's bytes out. After the lock it unmasks the
 * bytes, can decompress them, and turns them into text.
 */
using System.IO;
using System.Reflection;
using System.Text;
using System.Collections.Concurrent;
using System;

internal static partial class EmbeddedStringResolver
{
	private static Byte[] sharedKey;
	private static DecodeOptions options;
	private static Int32 streamKey = 0;
	private static Byte[] publicKeyToken;
	private static Int32 seed = 0;
	private static Int32 mode = 0;
	/// <summary>
	/// Besides holding results, this dictionary is the lock object that serialises every use of
	/// reader and the key fields.
	/// </summary>
	private static ConcurrentDictionary<Int32, String> cache = new();
	private static ResourceReader reader=null;
	/// <summary>
	/// Used only when the resource has no shared key; a value of -1 means each entry stores its own
	/// key length.
	/// </summary>
	private static Int16 keyLength=0;

	/// <summary>
	/// Sets a bit in options and the initial seed; Decode folds seed into the key once and then
	/// zeroes it.
	/// </summary>
	static EmbeddedStringResolver()
	{
		Int32 baseKey = -1450408101;
		Int32 offsetKey = 2131713013 - baseKey;
		options = (DecodeOptions)16 | options;
		seed += ~-(-~~-(-~-~~((-351599973 ^ baseKey) + offsetKey)));
	}

	/// <summary>
	/// Only the cache check runs outside the lock. If two threads miss on the same id, both decode
	/// it and the later write to the dictionary wins.
	/// </summary>
	internal static String ResolveString(Int32 id)
	{
		String value;
		if (cache.TryGetValue(id, out value))
		{
			return value;
		}

		return Decode(id, true);
	}

	private static String Decode(Int32 id, Boolean cacheResult)
	{
		Int32 baseKey = -559679759;
		Int32 offsetKey = 91833780 - baseKey;
		String result;

		// Each pass handles one entry. A redirect entry replaces id and continues, and from the
		// second pass on, the cache is checked for the new id before the stream is read.
		for (Boolean redirected = false; ; redirected = true)
		{
			if (redirected && cache.TryGetValue(id, out result))
			{
				return result;
			}

			Int32 key;
			Int32 position;
			Int32 length;
			Int32 flags;
			Int32 marker;
			Int32 tag;
			Int32 currentMode;
			Byte[] entryKey;
			Byte[] data;
			Byte[] token;

			lock (cache)
			{
				if (reader == null)
				{
					Assembly assembly = Assembly.GetExecutingAssembly();
					mode = mode | baseKey + 1210705232 ^ offsetKey;

					StringBuilder stringBuilder = new();
					Int32 chunk = (baseKey ^ -1849566120) + offsetKey;
					// The resource name is built one character per byte of computed integers, with
					// a different byte order per chunk. Changing any constant or that order
					// changes the name looked up on the next line.
					stringBuilder.Append((Char)(Byte)(chunk >> 24)).Append((Char)(Byte)(chunk >> 16)).Append((Char)(Byte)chunk).Append((Char)(Byte)(chunk >> 8));
					chunk = 1566518948 - baseKey ^ offsetKey;
					stringBuilder.Append((Char)(Byte)(chunk >> 24)).Append((Char)(Byte)(chunk >> 16)).Append((Char)(Byte)(chunk >> 8)).Append((Char)(Byte)chunk);
					chunk = baseKey + -1637374140 - offsetKey;
					stringBuilder.Append((Char)(Byte)(chunk >> 8)).Append((Char)(Byte)(chunk >> 24)).Append((Char)(Byte)chunk).Append((Char)(Byte)(chunk >> 16));
					chunk = -126437304 ^ baseKey ^ offsetKey;
					stringBuilder.Append((Char)(Byte)chunk);
					Stream stream = assembly.GetManifestResourceStream(stringBuilder.ToString());
					reader = new ResourceReader(stream);

					// The first masked Int16 is the shared key length. Zero means there is no
					// shared key, and a second Int16 gives keyLength instead.
					Int16 sharedLength = (Int16)(reader.ReadInt16() ^ (Int16)(-~-~-~~-~(1211211076 + baseKey - offsetKey)));
					if (sharedLength != 0)
					{
						sharedKey = reader.ReadBytes(sharedLength);
					}
					else
					{
						keyLength = (Int16)(reader.ReadInt16() ^ (Int16)~-(-~~-(-~~-~(-1211188883 - baseKey + offsetKey))));
					}

					AssemblyName assemblyName = GetAssemblyName(assembly);
					publicKeyToken = GetPublicKeyToken(assemblyName);

					// seed is mixed into the key and then cleared, so it affects only this first
					// derivation.
					key = seed;
					key ^= (baseKey ^ -1152247545) - offsetKey;
					seed = 0;
					key ^= 850532528 + baseKey ^ offsetKey;

					Int32 mixed = (-599449795 ^ baseKey) - offsetKey ^ key;
					Int32 step = 91833767 - baseKey ^ offsetKey;
					IEnumeratorOf<Int32> enumerator = ((IEnumerableOf<Int32>)new Iterators.MaskingIterator((126437322 ^ baseKey) + offsetKey) { count = mixed }).GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							Int32 item = enumerator.Current();
							mixed ^= item - step;
							step -= 3 + mixed >> 8;
						}
					}
					finally
					{
						if (enumerator != null)
						{
							enumerator.Reset2();
						}
					}

					// The value folded from the iterator loop is scaled, reduced modulo a
					// constant, and added to the key, which then becomes streamKey for every later
					// call.
					Int32 product = mixed * (91836767 - baseKey ^ offsetKey) % ((-153130431 ^ baseKey) - offsetKey);
					key ^= -~-~~-(-~-~~(-334985275 - baseKey ^ offsetKey));
					key = product + key;
					streamKey = key;
					mode = mode & (931743326 ^ baseKey) + offsetKey ^ baseKey + 1211200086 - offsetKey;
					if (((int)options & ~-(-~-~-~~-~(126437314 ^ baseKey ^ offsetKey))) == 0)
					{
						mode = -91789818 + baseKey + offsetKey;
					}
				}
				else
				{
					key = streamKey;
				}

				// In this mode a fixed three-character string is returned without reading any
				// entry.
				if (mode == 91877742 - baseKey - offsetKey)
				{
					Char[] result_chars = new Char[3];
					result_chars[0] = (Char)((126437220 ^ baseKey) + offsetKey);
					result_chars[1] = '0';
					result_chars[2] = (Char)(1211193386 + baseKey - offsetKey);
					return new String(result_chars);
				}

				// Entries are found by seeking to an absolute offset derived from the id and key,
				// not by scanning, so the resource stream must support setting Position.
				position = id ^ (baseKey ^ 633382437 ^ offsetKey) ^ key;
				position ^= 337713105 - baseKey + offsetKey;
				reader.GetStream().Position = position;

				if (sharedKey != null)
				{
					entryKey = sharedKey;
				}
				else
				{
					Int16 entryKeyLength;
					if (keyLength == -1)
					{
						entryKeyLength = (Int16)(reader.ReadInt16() ^ (baseKey ^ -126447509 ^ offsetKey) ^ position);
					}
					else
					{
						entryKeyLength = keyLength;
					}

					if (entryKeyLength == 0)
					{
						entryKey = null;
					}
					else
					{
						entryKey = reader.ReadBytes(entryKeyLength);
						// The key bytes are XORed with streamKey's bytes from low to high in a
						// cycle. Index 0 uses bits 0–7, index 1 uses bits 8–15, and index 5 uses
						// bits 8–15 again.
						for (Int32 i = 0; i != entryKey.Length; i++)
						{
							entryKey[i] ^= (Byte)(streamKey >> ((i & 3) << 3));
						}
					}
				}

				// The header is unmasked with the offset and key, and one particular value marks a
				// redirect entry.
				Int32 header = reader.ReadInt32() ^ position ^ -~~-(-~~-(-~~(769956673 - baseKey - offsetKey))) ^ key;
				if (header == (baseKey ^ 126437324 ^ offsetKey))
				{
					Byte[] redirect = reader.ReadBytes(4);
					id = baseKey + 533070405 - offsetKey ^ key;
					// The four redirect bytes are joined as [1] high, then [3], [0], and [2] low.
					// For example, bytes 11 22 33 44 (hex) give 0x22441133, which is then XORed
					// with a negated computed value to form the next id.
					id = (redirect[2] | (redirect[3] << 16) | (redirect[0] << 8) | (redirect[1] << 24)) ^ -id;
					continue;
				}

				marker = -126996300 ^ baseKey ^ offsetKey;
				currentMode = mode;
				flags = header;
				tag = currentMode - 12;
				// The low bits of the header give the payload length, and the whole header is kept
				// as flags for the bit tests after the lock.
				length = header & (-942757843 - baseKey + offsetKey);
				data = reader.ReadBytes(length);
				token = publicKeyToken;
			}

			Boolean isAnsi = (flags & (-1737050062 ^ baseKey) - offsetKey) != 0;
			Boolean isCompressed = (flags & (-2055649868 - baseKey ^ offsetKey)) != 0;
			Boolean skipCache = (flags & (-1200179150 ^ baseKey) - offsetKey) != 0;

			Byte salt = entryKey[1];
			Int32 dataLength = data.Length;
			// Addition binds tighter than XOR, so this computes (11 + dataLength) ^ (7 + salt).
			// For example, a length of 5 and a salt of 2 give 16 ^ 9 = 25.
			Byte previous = (Byte)(11 + dataLength ^ 7 + salt);
			UInt32 state = (entryKey[0] | (UInt32)entryKey[2] << 8) + ((UInt32)previous << 3);
			UInt16 pad = 0;
			// A linear congruential state advances on every even index, and its high 16 bits
			// supply masks for two bytes, low byte first. Each output byte also mixes in the
			// previous ciphertext byte plus 3, so decoding depends on the bytes before it.
			for (Int32 i = 0; i < dataLength; i++)
			{
				if ((i & 1) == 0)
				{
					state = state * (UInt32)(91882543 - baseKey ^ offsetKey) + (UInt32)((baseKey ^ -128443529) - offsetKey);
					pad = (UInt16)(state >> 16);
				}

				Byte mask = (Byte)pad;
				pad >>= 8;
				Byte current = data[i];
				data[i] = (Byte)(salt ^ current ^ previous + 3 ^ mask);
				previous = current;
			}

			// This runs when exactly one of two conditions holds: a token exists, or the mode
			// differs from marker. Each byte is XORed with a token byte rotated left by 3, cycling
			// over 8 bytes; for example, 0x81 becomes 0x0C.
			if ((token != null) != (currentMode != marker))
			{
				for (Int32 i = 0; i < length; i++)
				{
					Byte tokenByte = token[7 & i];
					tokenByte = (Byte)(tokenByte << 3 | tokenByte >> 5);
					data[i] = (Byte)(data[i] ^ tokenByte);
				}
			}

			Int32 size;
			Byte[] plain;
			if (!isCompressed)
			{
				size = length;
				plain = data;
			}
			else
			{
				// Compressed entries start with a 4-byte size stored in the order [1] high, [0],
				// [3], [2] low, and the compressed stream begins at offset 4.
				size = data[2] | (data[0] << 16) | (data[3] << 8) | (data[1] << 24);
				plain = new Byte[size];
				Decompress(data, 4, plain);
			}

			// One byte per character is used only when the ANSI flag is set and tag matches.
			// Otherwise the bytes are read as little-endian 16-bit characters.
			if (isAnsi && tag == marker - 12)
			{
				Char[] result_chars = new Char[size];
				for (Int32 i = 0; i < size; i++)
				{
					result_chars[i] = (Char)plain[i];
				}

				result = new String(result_chars);
			}
			else
			{
				Char[] result_chars = new Char[size / 2];
				Int32 target = 0;
				for (Int32 source = 0; source < size; source += 2)
				{
					result_chars[target++] = (Char)(plain[source] | (plain[source + 1] << 8));
				}

				result = new String(result_chars);
			}

			// When the mode differs from marker, the decoded text is replaced by a number built
			// from id, length and tag, formatted with a one-character format string.
			tag += -91833653 + baseKey + offsetKey + (3 & tag) << 5;
			if (tag != marker - 12 + ((91833773 - baseKey ^ offsetKey) + (marker - 12 & 3) << 5))
			{
				Int32 number = id + length ^ (baseKey ^ -129994806) - offsetKey ^ tag & (91833023 - baseKey ^ offsetKey);
				StringBuilder formatBuilder = new();
				Int32 formatChar = (126437220 ^ baseKey) + offsetKey;
				formatBuilder.Append((Char)(Byte)formatChar);
				result = number.ToString(formatBuilder.ToString());
			}

			// Cached strings are interned. When the cache reaches a fixed count, the reader and
			// key arrays are released, and a later miss reopens the resource.
			if (!skipCache & cacheResult)
			{
				result = String.Intern(result);
				cache[id] = result;
				if (cache.Count == 91834010 - baseKey - offsetKey)
				{
					lock (cache)
					{
						if (reader != null)
						{
							reader.Release();
							reader = null;
							sharedKey = null;
							publicKeyToken = null;
						}
					}
				}
			}

			return result;
		}
	}

	/// <summary>
	/// If GetName throws, the name is parsed from FullName instead.
	/// </summary>
	private static AssemblyName GetAssemblyName(Assembly assembly)
	{
		AssemblyName result;
		try
		{
			AssemblyName name = assembly.GetName();
			result = name;
		}
		catch
		{
			AssemblyName name2 = new(assembly.FullName);
			result = name2;
		}
		return result;
	}

	private static Byte[] GetPublicKeyToken(AssemblyName assemblyName)
	{
		Byte[] array = assemblyName.GetPublicKeyToken();
		if (array != null && array.Length == 0)
		{
			array = null;
		}
		return array;
	}

	/// <summary>
	/// Decompresses an LZ-style stream into target until target is full. A control byte is read
	/// before every 8 items, and its bits are tested from low to high.
	/// </summary>
	private static void Decompress(Byte[] source, Int32 offset, Byte[] target)
	{
		Int32 num = 0;
		Int32 num2 = 0;
		Int32 num3 = 0;
		num2 = 128;
		Int32 int_ = target.Length;
		while (num < int_)
		{
			num2 <<= 1;
			if (num2 == 256)
			{
				num2 = 1;
				num3 = source[offset++];
			}
			if ((num3 & num2) != 0)
			{
				// When the bit is set, a 2-byte back-reference follows: length is the top 6 bits
				// of the first byte plus 3, and distance is the next 10 bits. For example, bytes
				// 0D 05 copy 6 bytes from 261 bytes back.
				Int32 count = (source[offset] >> 2) + 3;
				Int32 num4 = ((source[offset] << 8) | source[offset + 1]) & 1023;
				offset += 2;
				Int32 num5 = num - num4;
				// A distance that reaches before the start of the output stops decompression, and
				// the rest of target stays zero.
				if (num5 < 0)
				{
					return;
				}
				// Bytes are copied one at a time, so a source that overlaps the output repeats a
				// pattern; a distance of 1 repeats the last byte.
				while (--count >= 0 && num < int_)
				{
					target[num++] = target[num5++];
				}
			}
			else
			{
				target[num++] = source[offset++];
			}
		}
	}

	/// <summary>
	/// Reads little-endian values from a stream through a shared 4-byte buffer. It has no locking
	/// of its own, which is why Decode calls it only while holding the cache lock.
	/// </summary>
	private sealed class ResourceReader
	{
		private Stream stream;
		private Byte[] buffer;

		public ResourceReader(Stream stream)
		{
			this.stream = stream;
			buffer = new Byte[4];
		}

		public Stream GetStream()
		{
			return stream;
		}

		public Int16 ReadInt16()
		{
			Fill(2);
			return (Int16)(buffer[0] | (buffer[1] << 8));
		}

		public Int32 ReadInt32()
		{
			Fill(4);
			return buffer[0] | (buffer[1] << 8) | (buffer[2] << 16) | (buffer[3] << 24);
		}

		private static void ThrowEndOfStream()
		{
			throw new EndOfStreamException();
		}

		/// <summary>
		/// Loops because Stream.Read can return fewer bytes than asked for, and throws
		/// EndOfStreamException if the stream ends first. count must not exceed the 4-byte buffer.
		/// </summary>
		private void Fill(Int32 count)
		{
			Int32 offset = 0;
			Int32 read = 0;
			if (count == 1)
			{
				read = stream.ReadByte();
				if (read == -1)
				{
					ThrowEndOfStream();
				}
				buffer[0] = (Byte)read;
				return;
			}

			do
			{
				read = stream.Read(buffer, offset, count - offset);
				if (read == 0)
				{
					ThrowEndOfStream();
				}
				offset += read;
			} while (offset < count);
		}

		/// <summary>
		/// Clears the stream field before closing it, so the reader is unusable afterwards, and a
		/// second call does nothing to the stream.
		/// </summary>
		public void Release()
		{
			Stream current = stream;
			stream = null;
			if (current != null)
			{
				current.Close();
			}
			buffer = null;
		}

		/// <summary>
		/// Unlike Fill, reaching the end of the stream returns a shorter array instead of throwing.
		/// Only a negative count throws.
		/// </summary>
		public Byte[] ReadBytes(Int32 count)
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException();
			}

			Byte[] result = new Byte[count];
			Int32 total = 0;
			do
			{
				Int32 read = stream.Read(result, total, count);
				if (read == 0)
				{
					break;
				}
				total += read;
				count -= read;
			} while (count > 0);

			if (total != result.Length)
			{
				Byte[] trimmed = new Byte[total];
				Buffer.BlockCopy(result, 0, trimmed, 0, total);
				result = trimmed;
			}

			return result;
		}
	}
}
