/*
 * Keeps an int xored with a random key and rebuilds the value on each read. Each set draws a new
 * key, so the stored bits change even when the same value is set again. Equality and the hash both
 * go through Value, so two instances with different keys but equal values compare equal and hash
 * alike.
 */
using System;

namespace Lanretor.Util
{
	/// <summary>
	/// An int kept obscured in memory (xor with a random key), compared by value
	/// </summary>
	[Serializable]
	public class EncryptedInt
	{
		private static readonly Random _random = new Random();

		private int _key;
		private int _obscured;

		public int Value {
			get {
				return _obscured ^ _key;
			}
			set {
				_key = _random.Next();
				_obscured = value ^ _key;
			}
		}

		public EncryptedInt (int value)
		{
			Value = value;
		}

		public static bool operator == (EncryptedInt a, EncryptedInt b)
		{
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) {
				// Two nulls are equal; a null and a non-null are not.
				return ReferenceEquals(a, b);
			}
			return a.Value == b.Value;
		}

		public static bool operator != (EncryptedInt a, EncryptedInt b)
		{
			return !(a == b);
		}

		public override bool Equals (object obj)
		{
			return obj is EncryptedInt && this == (EncryptedInt)obj;
		}

		public override int GetHashCode ()
		{
			return Value;
		}

		public override string ToString ()
		{
			return Value.ToString();
		}
	}
}
