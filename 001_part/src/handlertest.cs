/*
 * Content handler with a fixed length of six that only logs each updated contentID.
 */
using UnityEngine;

public class handlertest : MonoBehaviour, ICircularListContentHandler
{
	public void UpdateWithContent(CircularListItemTest item)
	{
		Debug.Log("updating " + item.contentID);
	}

	public int GetContentLength()
	{
		return 6;
	}
}
