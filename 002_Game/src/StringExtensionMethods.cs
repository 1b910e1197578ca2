/*
 * Exposes ID.StableHashCode as a string extension; ID.Hash(string) calls it per segment.
 */
using UnityEngine;
using Torteren.Base;

public static class StringExtensionMethods {
	public static Hash GetStableHashCode(this string str)
	{
		return ID.StableHashCode(str);
	}
}
