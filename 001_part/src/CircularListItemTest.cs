/*
 * Works as one slot of a vertical carousel. Start sets the unit step and wrap bounds from the
 * camera's top edge and places the item by its listBoxID. Update eases it toward a target and
 * bends its x along a cosine curve. When it passes an end, CheckBoundary moves it to the other end
 * and gives it the entry next to its neighbour's.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircularListItemTest : MonoBehaviour
{
	public CircularListControler controler;

	[Space(5)]
	public CircularListItemTest previousItem;
	public CircularListItemTest nextItem;

	public int listBoxID;
	public int contentID { get; private set; }

	private int itemsCount;
	private Vector2 maxWorldPos;
	private float unitWorldPosY;
	private float lowerBoundWorldPosY;
	private float upperBoundWorldPosY;
	private float rangeBoundWorldPosY;

	private Vector3 slidingWorldPos, slidingWorldPosLeft;
	private Vector3 originalLocalScale;
	private bool keepSliding;
	private int slidingFrames;

	public void Start()
	{
		itemsCount = controler.Count;
		maxWorldPos = Camera.main.ScreenToWorldPoint(new Vector2(Camera.main.pixelWidth, Camera.main.pixelHeight));
		unitWorldPosY = maxWorldPos.y / controler.divideFactor;

		// With 5 items and unit u, items wrap once past -2.5u or 2.5u, and a wrap moves them by 5u.
		lowerBoundWorldPosY = unitWorldPosY * (-1 * (itemsCount / 2) - 1);
		upperBoundWorldPosY = unitWorldPosY * ((itemsCount / 2) + 1);
		rangeBoundWorldPosY = unitWorldPosY * itemsCount;
		originalLocalScale = transform.localScale;
		InitialPosition(listBoxID);
		InitialContent();
	}

	public void Update()
	{
		if (keepSliding)
		{
			slidingFrames--;

			// On the last frame the whole remainder is applied, so the item lands exactly at the
			// requested distance.
			if (slidingFrames == 0)
			{
				keepSliding = false;
				UpdatePosition(slidingWorldPosLeft);
			}
			else
			{
				UpdatePosition(slidingWorldPos);
				slidingWorldPosLeft -= slidingWorldPos;
				// Each step is slidingFactor of what remains. For a distance of u with factor 0.2,
				// the steps are 0.2u, then 0.16u, then 0.128u, and so on.
				slidingWorldPos.y = Mathf.Lerp(0, slidingWorldPosLeft.y, controler.slidingFactor);
			}
		}
	}

	// INIT FUNCTIONS

	private void InitialPosition(int listBoxID)
	{
		// With five items, ID 0 starts at 2u, ID 2 at 0 and ID 4 at -2u, so higher IDs sit lower.
		transform.position = new Vector3(0, unitWorldPosY * (listBoxID * -1 + (itemsCount / 2)), 0);
		UpdateXPosition();
	}

	private void InitialContent()
	{
		// The middle box shows entry 0 and the others count outward. With five boxes and six
		// entries, IDs 0 to 4 get 4, 5, 0, 1, 2. The content length must be positive.
		if (listBoxID == (itemsCount / 2))
			contentID = 0;
		else if (listBoxID < (itemsCount / 2))
			contentID = controler.contentHandler.GetContentLength() - ((itemsCount / 2) - listBoxID);
		else
			contentID = listBoxID - (itemsCount / 2);
		while (contentID < 0)
			contentID += controler.contentHandler.GetContentLength();
		contentID %= controler.contentHandler.GetContentLength();
		UpdateContent();
	}

	// CONTROLS

	private void UpdateContent()
	{
		controler.contentHandler.UpdateWithContent(this);
	}

	private void UpdateToPreviousContent()
	{
		// After a wrap to the top the item takes the entry before nextItem's, and below 0 it takes
		// the last entry. This keeps entries increasing downward only if nextItem is the item now
		// just below.
		contentID = nextItem.contentID - 1;
		contentID = contentID >= 0 ? contentID : controler.contentHandler.GetContentLength() - 1;
		UpdateContent();
	}

	private void UpdateToNextContent()
	{
		contentID = previousItem.contentID + 1;
		contentID = contentID == controler.contentHandler.GetContentLength() ? 0 : contentID;
		UpdateContent();
	}

	public void UpdatePosition(Vector3 deltaPosition)
	{
		transform.position += deltaPosition;
		UpdateXPosition();
		CheckBoundary();
	}

	private void UpdateXPosition()
	{
		// At y = 0 the cosine is 1, and at ±upperBound it is 0. With the default values the centre
		// sits at -0.05·maxX and the ends approach 0.15·maxX.
		transform.position = new Vector3(maxWorldPos.x * controler.x_pivot - maxWorldPos.x * controler.angularity * Mathf.Cos(transform.position.y / upperBoundWorldPosY * Mathf.PI / 2), transform.position.y, transform.position.z);
		UpdateSize();
	}

	private void UpdateSize()
	{
		// Scale grows linearly as the item nears y = 0 and is unchanged at ±upperBound.
		float s = controler.scaleFactor * (upperBoundWorldPosY - Mathf.Abs(transform.position.y));
		transform.localScale = originalLocalScale * (1 + s);
	}

	public void SetSlidingDistance(float distance)
	{
		// A move that starts during a slide adds the unfinished remainder and restarts the frame
		// count, so quick presses add up.
		if (keepSliding)
			distance += slidingWorldPosLeft.y;
		keepSliding = true;
		slidingFrames = controler.slidingFrames;
		slidingWorldPosLeft = new Vector3(0, distance, 0);
		slidingWorldPos = Vector3.zero;
		slidingWorldPos.y = Mathf.Lerp(0, distance, controler.slidingFactor);
	}

	public void UnitMove(int unit, bool up)
	{
		float distance = 0;
		if (up)
			distance = unitWorldPosY * unit;
		else
			distance = unitWorldPosY * unit * -1;
		SetSlidingDistance(distance);
	}

	// Controler Utilities

	private void CheckBoundary()
	{
		float remainder = 0;
		if (transform.position.y < lowerBoundWorldPosY + unitWorldPosY / 2)
		{
			// C# % keeps the sign of the dividend. With five items at y = -2.6u the remainder is
			// -0.4u, so the item lands at 2.4u.
			remainder = (lowerBoundWorldPosY - transform.position.y) % rangeBoundWorldPosY;
			transform.position = new Vector3(transform.position.x, upperBoundWorldPosY - unitWorldPosY - remainder, transform.position.z);
			UpdateToPreviousContent();
		}
		else if (transform.position.y > upperBoundWorldPosY - unitWorldPosY / 2)
		{
			remainder = (transform.position.y - upperBoundWorldPosY) % rangeBoundWorldPosY;
			transform.position = new Vector3(transform.position.x, lowerBoundWorldPosY + unitWorldPosY + remainder, transform.position.z);
			UpdateToNextContent();
		}
		// Recomputes x and scale because the wrap changed y.
		UpdateXPosition();
	}
}
