/*
 * Character lookup and duplicate removal for strings. GetUniqueCharacters keeps first occurrences
 * in order, so "abca" gives "abc".
 */
using UnityEngine;
using System;
using System.Linq;

public static class StringExtensions {
	public static bool Contains(this string str, char character) {
		return str.IndexOf (character) != -1;
	}

    public static string GetUniqueCharacters(this string str) {
		string ret = string.Empty;

		foreach (char character in str) {
			if (!ret.Contains(character)) {
				ret += character;
			}
		}

		return ret;
	}
}
