/*
 * List helpers that pad a list with new T() fillers so that any non-negative index can be written
 * or read.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public static class ListExtensions {
	public static void AddAtAnyIndex<T>(this List<T> list, T item, int index)
		where T : new()
	{
		while (list.Count <= index) {
			// Once the list has grown to exactly index, the item is appended instead of a filler.
			// For example, Count 2 and index 4 adds two fillers and then the item.
			if (index == list.Count) {
				list.Add(item);
				return;
			}
			list.Add (new T());
		}

		list[index] = item;
	}
	
	public static T GetAnyIndex<T>(this List<T> list, int index)
		where T : new()
	{
		while (list.Count <= index) {
			// Reading past the end grows the list, so this getter changes it.
			list.Add(new T());
		}

        return list[index];
	}
}
