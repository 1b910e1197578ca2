/*
 * Steps through a LinkedList as a ring: after the last node comes the first, and before the first
 * comes the last.
 */
using UnityEngine;
using System.Collections.Generic;

internal static class CircularLinkedList
{
	public static LinkedListNode<T> NextOrFirst<T>(this LinkedListNode<T> current)
	{
		return current.Next != null ? current.Next : current.List.First;
	}
	
	public static LinkedListNode<T> PreviousOrLast<T>(this LinkedListNode<T> current)
	{
		return current.Previous != null ? current.Previous : current.List.Last;
	}
}
