/*
 * Runs a looping carousel of CircularListItemTest views. NextItem and PreviousItem tell every item
 * to slide one unit up or down. Each item reads this controller's tuning fields and content
 * handler while it animates and wraps around.
 */
using UnityEngine;
using UnityEngine.UI;

public interface ICircularListContentHandler
{
	void UpdateWithContent(CircularListItemTest item);

	int GetContentLength();
}

public class CircularListControler : MonoBehaviour
{
	public GameObject contentHandlerRef;

	[Space(5)]
	public CircularListItemTest[] listItems;
	public float centerPosY;

	[Space(5)]
	public Button[] controlButtons;

	[Space(5)]
	public float divideFactor = 2;
	
	public int slidingFrames = 35;

	[Range(0, 1)]
	public float slidingFactor = 0.2f;

	[Range(-1, 1)]
	public float x_pivot = 0.15f;

	[Range(-1, 1)]
	public float angularity = 0.2f;

	public float scaleFactor = 0.05f;

	/// <summary>
	/// Calls GetComponent on contentHandlerRef on every access, so that GameObject must carry a
	/// component that implements ICircularListContentHandler.
	/// </summary>
	public ICircularListContentHandler contentHandler
	{
		get { return contentHandlerRef.GetComponent<ICircularListContentHandler>(); }
	}

	public int Count { get {
			return listItems == null ? 0 : listItems.Length;
		}}

	public virtual void NextItem()
	{
		foreach(CircularListItemTest x in listItems)
			x.UnitMove(1, true);
	}

	public virtual void PreviousItem()
	{
		foreach (CircularListItemTest x in listItems)
			x.UnitMove(1, false);
	}
}
