/*
 * Sends strings to Unity's Debug.Log and integers to Console.WriteLine.
 */
using System;
using UnityEngine;

namespace Torteren.Base
{
	public static class TorterenDebug
	{
		public static void Log(string s)
		{
			Debug.Log(s);
		}
		public static void Log(int v)
		{
			Console.WriteLine(v.ToString());
		}
	}
}
