// Stand-in for the Easy Save 2 save library: a working replacement of the calls the scripts make.
// A file holds tagged entries; "file?tag=name" names one entry; a relative path lies under persistentDataPath.
// An encrypted file is AES-encrypted with a key derived from the password and reads back only with that password.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class ES2Settings
{
	public bool encrypt;
	public string encryptionPassword = string.Empty;
	internal readonly string path;

	public ES2Settings(string path)
	{
		this.path = path;
	}
}

public static class ES2
{
	static readonly byte[] plainMark = Encoding.ASCII.GetBytes("ES2P");
	static readonly byte[] cipherMark = Encoding.ASCII.GetBytes("ES2E");

	public static bool Exists(string path, ES2Settings settings = null)
	{
		string tag;
		string file = Resolve(path, out tag);
		return tag == null ? File.Exists(file) : ReadFile(file, settings).ContainsKey(tag);
	}

	public static void Delete(string path, ES2Settings settings = null)
	{
		string tag;
		string file = Resolve(path, out tag);
		if (tag == null)
		{
			File.Delete(file);
			return;
		}
		Dictionary<string, byte[]> entries = ReadFile(file, settings);
		entries.Remove(tag);
		WriteFile(file, settings, entries);
	}

	/// <summary>
	/// With no tag in the path the file holds this list alone.
	/// </summary>
	public static void Save<T>(List<T> data, string path)
	{
		string tag;
		string file = Resolve(path, out tag);
		Dictionary<string, byte[]> entries = tag == null ? new Dictionary<string, byte[]>() : ReadFile(file, null);
		entries[tag ?? string.Empty] = Encode(data);
		WriteFile(file, null, entries);
	}

	public static List<T> LoadList<T>(string path)
	{
		string tag;
		string file = Resolve(path, out tag);
		return ES2Reader.Decode<List<T>>(ReadFile(file, null), tag ?? string.Empty);
	}

	internal static string Resolve(string path, out string tag)
	{
		int at = path.IndexOf("?tag=", StringComparison.Ordinal);
		tag = at < 0 ? null : path.Substring(at + 5);
		string file = at < 0 ? path : path.Substring(0, at);
		return Path.IsPathRooted(file) ? file : Path.Combine(Application.persistentDataPath, file);
	}

	internal static Dictionary<string, byte[]> ReadFile(string file, ES2Settings settings)
	{
		Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
		if (!File.Exists(file))
		{
			return entries;
		}
		try
		{
			byte[] data = File.ReadAllBytes(file);
			if (data.Take(4).SequenceEqual(cipherMark))
			{
				data = Decrypt(data, settings);
			}
			else if (!data.Take(4).SequenceEqual(plainMark))
			{
				throw new InvalidDataException("not a save file");
			}
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data, 4, data.Length - 4)))
			{
				for (int count = reader.ReadInt32(); count > 0; count--)
				{
					string tag = reader.ReadString();
					entries[tag] = reader.ReadBytes(reader.ReadInt32());
				}
			}
		}
		catch (Exception e) when (!(e is UnityException))
		{
			throw new UnityException("ES2: cannot read " + file + ": " + e.Message, e);
		}
		return entries;
	}

	internal static void WriteFile(string file, ES2Settings settings, Dictionary<string, byte[]> entries)
	{
		MemoryStream stream = new MemoryStream();
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			writer.Write(plainMark);
			writer.Write(entries.Count);
			foreach (KeyValuePair<string, byte[]> entry in entries)
			{
				writer.Write(entry.Key);
				writer.Write(entry.Value.Length);
				writer.Write(entry.Value);
			}
		}
		byte[] data = stream.ToArray();
		File.WriteAllBytes(file, settings != null && settings.encrypt ? Encrypt(data, settings.encryptionPassword) : data);
	}

	static byte[] Key(string password, byte[] salt)
	{
		return Rfc2898DeriveBytes.Pbkdf2(password ?? string.Empty, salt, 10000, HashAlgorithmName.SHA256, 32);
	}

	static byte[] Encrypt(byte[] data, string password)
	{
		byte[] salt = RandomNumberGenerator.GetBytes(16);
		using (Aes aes = Aes.Create())
		{
			aes.Key = Key(password, salt);
			return cipherMark.Concat(salt).Concat(aes.IV).Concat(aes.EncryptCbc(data, aes.IV)).ToArray();
		}
	}

	/// <summary>
	/// The plain text starts with the plain mark, so a wrong password is told from a right one.
	/// </summary>
	static byte[] Decrypt(byte[] data, ES2Settings settings)
	{
		if (settings == null || !settings.encrypt)
		{
			throw new UnityException("ES2: the file is encrypted and no password was given");
		}
		byte[] plain;
		using (Aes aes = Aes.Create())
		{
			aes.Key = Key(settings.encryptionPassword, data.Skip(4).Take(16).ToArray());
			try
			{
				plain = aes.DecryptCbc(data.AsSpan(36), data.AsSpan(20, 16));
			}
			catch (CryptographicException)
			{
				plain = new byte[0];
			}
		}
		if (!plain.Take(4).SequenceEqual(plainMark))
		{
			throw new UnityException("ES2: wrong password");
		}
		return plain;
	}

	internal static byte[] Encode<T>(T value)
	{
		MemoryStream stream = new MemoryStream();
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			Write(writer, value);
		}
		return stream.ToArray();
	}

	static void Write(BinaryWriter writer, object value)
	{
		switch (value)
		{
			case string s: writer.Write(s); break;
			case int i: writer.Write(i); break;
			case bool b: writer.Write(b); break;
			case Texture2D t:
				byte[] png = t.EncodeToPNG();
				writer.Write(png.Length);
				writer.Write(png);
				break;
			case System.Collections.IList list:
				writer.Write(list.Count);
				foreach (object item in list)
				{
					Write(writer, item);
				}
				break;
			default: throw new UnityException("ES2: cannot save a " + value?.GetType().Name);
		}
	}

	internal static object Read(BinaryReader reader, Type type)
	{
		if (type == typeof(string)) return reader.ReadString();
		if (type == typeof(int)) return reader.ReadInt32();
		if (type == typeof(bool)) return reader.ReadBoolean();
		if (type == typeof(Texture2D))
		{
			Texture2D texture = new Texture2D(2, 2);
			texture.LoadImage(reader.ReadBytes(reader.ReadInt32()));
			return texture;
		}
		System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
		for (int count = reader.ReadInt32(); count > 0; count--)
		{
			list.Add(Read(reader, type.GetGenericArguments()[0]));
		}
		return list;
	}
}

public class ES2Writer : IDisposable
{
	readonly ES2Settings settings;
	readonly Dictionary<string, byte[]> written = new Dictionary<string, byte[]>();

	ES2Writer(ES2Settings settings)
	{
		this.settings = settings;
	}

	public static ES2Writer Create(ES2Settings settings)
	{
		return new ES2Writer(settings);
	}

	public void Write<T>(T value, string tag)
	{
		written[tag] = ES2.Encode(value);
	}

	public void Write<T>(List<T> list, string tag)
	{
		written[tag] = ES2.Encode(list);
	}

	/// <summary>
	/// Writes the tags to the file; the file's other entries stay.
	/// </summary>
	public void Save()
	{
		string tag;
		string file = ES2.Resolve(settings.path, out tag);
		Dictionary<string, byte[]> entries = ES2.ReadFile(file, settings);
		foreach (KeyValuePair<string, byte[]> entry in written)
		{
			entries[entry.Key] = entry.Value;
		}
		ES2.WriteFile(file, settings, entries);
		written.Clear();
	}

	public void Dispose()
	{
	}
}

public class ES2Reader : IDisposable
{
	readonly Dictionary<string, byte[]> entries;

	ES2Reader(Dictionary<string, byte[]> entries)
	{
		this.entries = entries;
	}

	/// <summary>
	/// Reads the whole file; a missing one reads as empty.
	/// </summary>
	public static ES2Reader Create(ES2Settings settings)
	{
		string tag;
		return new ES2Reader(ES2.ReadFile(ES2.Resolve(settings.path, out tag), settings));
	}

	public bool TagExists(string tag)
	{
		return entries.ContainsKey(tag);
	}

	public T Read<T>(string tag)
	{
		return Decode<T>(entries, tag);
	}

	public List<T> ReadList<T>(string tag)
	{
		return Decode<List<T>>(entries, tag);
	}

	internal static T Decode<T>(Dictionary<string, byte[]> entries, string tag)
	{
		byte[] data;
		if (!entries.TryGetValue(tag, out data))
		{
			throw new UnityException("ES2: no entry tagged " + tag);
		}
		try
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
			{
				return (T)ES2.Read(reader, typeof(T));
			}
		}
		catch (Exception e) when (!(e is UnityException))
		{
			throw new UnityException("ES2: entry " + tag + " cannot be read as " + typeof(T).Name, e);
		}
	}

	public void Dispose()
	{
	}
}
