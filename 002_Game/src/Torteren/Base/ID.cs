/*
 * Maps hierarchical names to integer hashes and keeps static registries to map them back.
 * Hash(string) splits a name on '_' and folds each segment's StableHashCode with CombineHashCodes,
 * registering every prefix. The hash-taking Hash overloads fold the same way and record each step
 * as a parent and leaf pair. NewName keeps names and hashes one-to-one, throwing on a clash.
 * HashRelative resolves paths that begin with '.' or '..' segments against another path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

namespace Torteren.Base {
	/// <summary>
	/// _dot and _dotdot are the segment hashes that HashRelative looks for.
	/// </summary>
	public static class q {
		public static Hash _dot			= ID.Hash(".");
		public static Hash _dotdot		= ID.Hash("..");
		public static Hash qq(string s)			{ return ID.Hash(s); }
		public static Hash qq(Hash s)			{ return s; }
		public static string n(Hash s)			{ return ID.GetName(s); }
	}

	public struct ID {
		public Hash			hash;
		public string		sval;
		/// <summary>
		/// pathmap maps a combined hash to its {parent, leaf} pair. pathmapFull maps a hash from
		/// Hash(string) to all its segment hashes. nameList and nameCheck map hashes to names and
		/// names to hashes for clash checks.
		/// </summary>
		static Dictionary<Hash, Hash[]> pathmap = new Dictionary<Hash,Hash[]>();
		static Dictionary<Hash, List<Hash>> pathmapFull = new Dictionary<Hash,List<Hash>>();
		static Dictionary<Hash, string> nameList = new Dictionary<Hash,string>();
		static Dictionary<string, Hash> nameCheck= new Dictionary<string,Hash>();

		public static Hash			StableHashCode(string str)
		{
			unchecked {
				// Even-indexed characters feed hash1 and odd-indexed ones feed hash2, two per
				// pass. The break stops an odd-length string before reading past its end: for
				// "abc", pass one takes 'a' and 'b', and pass two takes 'c' and stops. unchecked
				// lets the arithmetic wrap.
				int hash1 = (5381 << 16) + 5381;
				int hash2 = hash1;

				for (int i = 0; i < str.Length; i += 2)
				{
					hash1 = ((hash1 << 5) + hash1) ^ str[i];
					if (i == str.Length - 1)
						break;
					hash2 = ((hash2 << 5) + hash2) ^ str[i + 1];
				}

				return (hash1 + (hash2*1566083941));
			}
		}

		public static string[] DumpKeys<T>(Dictionary<Hash, T> d)
		{
			return ID.GetNames(d.Keys.ToArray());
		}
				
		/// <summary>
		/// GetPath and GetHashParts throw for an unregistered hash; the OrNull form returns null.
		/// </summary>
		public static Hash[] GetPath(Hash hash) { return pathmapFull[hash].ToArray(); }
		public static Hash[] GetPathOrNull(Hash hash) { if(pathmapFull.ContainsKey(hash)) return pathmapFull[hash].ToArray(); return null; }
		public static Hash[] GetHashParts(Hash hash) { return pathmap[hash]; }
		/// <summary>
		/// GetParentHash and GetLeafHash return 0 for a hash not built from a pair; GetLeafName
		/// returns the hash itself.
		/// </summary>
		public static Hash GetParentHash(Hash hash) { if(pathmap.ContainsKey(hash)) return pathmap[hash][0]; return 0; }
		public static Hash GetLeafHash(Hash hash) { if(pathmap.ContainsKey(hash)) return pathmap[hash][1]; return 0; }
		public static Hash GetLeafName(Hash hash) { if(pathmap.ContainsKey(hash)) return pathmap[hash][1]; return hash; }
		/// <summary>
		/// 0 is read as no hash.
		/// </summary>
		public static string				GetName(Hash hash)		{ if((int)hash==0) return "<null>"; return nameList.ContainsKey(hash) ? 	nameList[hash] : "<unknown>"; }
		public static string[]				GetNames(List<Hash> hashes)	{ var names = new List<string>(); foreach(Hash hash in hashes) { names.Add(ID.GetName(hash)); } return names.ToArray(); }
		public static string[]				GetNames(Hash[] hashes)	{ var names = new List<string>(); foreach(Hash hash in hashes) { names.Add(ID.GetName(hash)); } return names.ToArray(); }
		public static Hash					CombineHashCodes(Hash x, Hash y)	{ return (Hash)((int)x*31+(int)y); }
		static void							NewName(Hash hash, string s)
		{
			// Registering a hash again under the same name is allowed. A new name for a known
			// hash, or a known name for a new hash, throws.
			if(nameList.ContainsKey(hash))
			{
				if(s!=nameList[hash])
					throw new Exception("ID Clash: "+hash+" -> "+s+" , "+nameList[hash]);
				return;
			}
			nameList.Add(hash, s);
			if(nameCheck.ContainsKey(s))
				throw new Exception("ID Clash: "+s+" -> "+hash+" , "+nameCheck[s] + " , " + GetName(nameCheck[s]) );
			nameCheck.Add(s, hash);
		}
		public static Hash HashRelative(Hash from, Hash target)
		{
			var targetParts = ID.GetPathOrNull(target);
			if(targetParts==null) return target;
			int ix=0;
			int levelsUp=0;
			// Counts leading '.' and '..' segments, each '..' going up one level. For from a_b_c
			// and target .._x, levelsUp is 1 and ix is 1. The result folds a, b and x, which is
			// the same value Hash("a_b_x") gives.
			while(targetParts[ix] == q._dot || targetParts[ix] == q._dotdot)
			{
				if(targetParts[ix] == q._dotdot) levelsUp++;
				ix++;
				// Stops at the end of the path so the index cannot run past the array.
				if(ix>=targetParts.Length)
					break;
			}
			// No leading dot segment means the target is returned unchanged.
			if(ix == 0) return target;
			var fromParts = GetFullParts(from);
			List<Hash> t = fromParts.Take(fromParts.Length-levelsUp).ToList();
			t.AddRange(targetParts.Skip(ix));
				
			return ID.Hash(t);
		}

		private static Hash[] GetFullParts(Hash hash)
		{
			var full = GetPathOrNull(hash);
			if(full != null) return full;
			var parts = new List<Hash>();
			while(pathmap.ContainsKey(hash))
			{
				parts.Insert(0, pathmap[hash][1]);
				hash = pathmap[hash][0];
			}
			parts.Insert(0, hash);
			return parts.ToArray();
		}



		public static Hash Hash(string s)
		{
			// Every prefix is registered, so "a_b_c" names and maps "a", "a_b" and "a_b_c";
			// pathmapFull keeps the first segment list stored for a hash.
			string[]sa = s.Split('_');
			Hash h = 0;
			StringBuilder sb = new StringBuilder(1024);
			List<Hash> segmentHashes = new List<Hash>(10);
			for(int i=0; i<sa.Length; i++)
			{
				Hash hash = sa[i].GetStableHashCode();
				segmentHashes.Add(hash);
				if(i>0)	sb.Append('_');
				sb.Append(sa[i]);
				if(i==0) h = hash;
				else h = ID.CombineHashCodes(h, hash);
				NewName(h, sb.ToString());
				if(!ID.pathmapFull.ContainsKey(h))
				{
					ID.pathmapFull.Add(h, new List<Hash>(segmentHashes));
				}
			}
			return h;
		}

		public static Hash Hash(params Hash[] n)
		{
			// Folds like Hash(string) but stores each pair in pathmap, overwriting any earlier
			// entry, and builds the name from registered names.
			Hash c = n[0];
			string s = ID.GetName(n[0]);
			for(int i=1; i<n.Length; i++)
			{
				Hash h = ID.CombineHashCodes(c, n[i]);
				pathmap[h] = new Hash[] {c, n[i]};
				s+="_"+ID.GetName(n[i]);
				NewName(h, s.ToString());
				c = h;
			}
			return c;
		}
		public static Hash Hash(Hash a, params Hash[] n)
		{
			Hash c = a;
			string s = ID.GetName(a);
			for(int i=0; i<n.Length; i++)
			{
				Hash h = ID.CombineHashCodes(c, n[i]);
				pathmap[h] = new Hash[] {c, n[i]};
				s+='_'+ID.GetName(n[i]);
				NewName(h, s.ToString());
				c = h;
			}
			return c;
		}

		public static Hash Hash(ID[] a)
		{
			Hash c = a[0].hash;
			System.String s = a[0].sval;
			for(int i=1; i<a.Length; i++)
			{
				Hash h = ID.CombineHashCodes(c, a[i].hash);
				// Names come from each ID's sval, and pathmap.Add throws if the combined hash is
				// already present.
				pathmap.Add(h, new Hash[] {c, a[i].hash});
				s+="_"+a[i].sval;
				NewName(h, s.ToString());
				c = h;
			}
			return c;
		}

		public static Hash Hash(List<Hash> a)
		{
			Hash c = a[0];
			string s = ID.GetName(a[0]);
			for(int i=1; i<a.Count; i++)
			{
				Hash h = ID.CombineHashCodes(c, a[i]);
				pathmap[h] = new Hash[] {c, a[i]};
				s+="_"+ID.GetName(a[i]);
				NewName(h, s.ToString());
				c = h;
			}
			return c;
		}

		public static Hash Hash(List<Hash> a, Hash b)
		{
			Hash c = a[0];
			StringBuilder sb = new StringBuilder(ID.GetName(a[0]), 256);
			for(int i=1; i<a.Count; i++)
			{
				Hash h = ID.CombineHashCodes(c, a[i]);
				pathmap[h] = new Hash[] {c, a[i]};
				sb.Append('_');
				// Indexes nameList directly, so every element after the first must already be
				// registered.
				sb.Append(nameList[a[i]]);
				NewName(h, sb.ToString());
				c = h;
			}
			{
			Hash h = ID.CombineHashCodes(c, b);
			pathmap[h] = new Hash[] {c, b};
			sb.Append('_');
			sb.Append(ID.GetName(b));
			NewName(h, sb.ToString());
			c = h;
			}
			return c;
		}

		public static Hash Hash(Hash a, Hash b)
		{
			// Zero is the no-hash value that GetParentHash and GetLeafHash return, so it is
			// refused as either part.
			if((int)a==0)
				throw new Exception("argument a is 0");
			if((int)b==0)
				throw new Exception("argument b is 0");

			Hash c = a;
			StringBuilder sb = new StringBuilder(ID.GetName(a), 256);
			Hash h = ID.CombineHashCodes(c, b);
			pathmap[h] = new Hash[] {c, b};
			sb.Append('_');
			sb.Append(ID.GetName(b));
			NewName(h, sb.ToString());
			c = h;
			return c;
		}
	}
}
