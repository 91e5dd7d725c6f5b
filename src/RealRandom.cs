using System.Security.Cryptography;

/// <summary>
/// Unbiased random numbers from the system's cryptographic source.
/// </summary>
public class RealRandom {

	/// <summary>
	/// A number from 0 up to, but not including, max.
	/// </summary>
	public int Next(int max) {
		return RandomNumberGenerator.GetInt32(max);
	}
}
