using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Utilities for anything UI.
/// </summary>
public static class UnityUIUtils {
	#region Public methods

	/// <summary>
	/// Fits the text on a panel with the specified size. If the text is bigger than
	/// the panel, the font size is reduced.
	/// </summary>
	/// <param name="target">The text to scale.</param>
	/// <param name="startingFontSize">Starting size of the font.</param>
	/// <param name="fontSizeStep">Font size step for scaling down.</param>
	public static void FitTextOnHeight(Text target, int startingFontSize, int fontSizeStep) {
		// Width and height fitting share one loop; only the measure taken from the text and its
		// parent differs.
		FitTextOnDimension(target, startingFontSize, fontSizeStep,
							LayoutUtility.GetPreferredHeight,
							(t) => t.rect.height);
	}

	/// <summary>
	/// Fits the text on a panel with the specified size. If the text is bigger than
	/// the panel, the font size is reduced.
	/// </summary>
	/// <param name="target">The text to scale.</param>
	/// <param name="startingFontSize">Starting size of the font.</param>
	/// <param name="fontSizeStep">Font size step for scaling down.</param>
	public static void FitTextOnWidth(Text target, int startingFontSize, int fontSizeStep) {
		FitTextOnDimension(target, startingFontSize, fontSizeStep,
							LayoutUtility.GetPreferredWidth,
							(t) => t.rect.width);
	}
	#endregion

	#region Utils
	
	static void FitTextOnDimension(Text target, int startingFontSize, int fontSizeStep, Func<RectTransform,float> GetPreferredSizeOnDimension, Func<RectTransform,float> GetActualSizeOnDimension) {
		// Reset first so each fit starts from the full size, letting short text grow back after
		// long text shrank it.
		target.fontSize = startingFontSize;

		float textSize = GetPreferredSizeOnDimension(target.rectTransform);
		// Parent is via layout group so actual size of the panel is bigger than text component sizeDelta
		float containerSize = GetActualSizeOnDimension(target.transform.parent.GetComponent<RectTransform>());
		
		LayoutGroup layoutGroup = target.transform.parent.GetComponent<LayoutGroup>();
		if(layoutGroup!=null) {
			// Retrieve the visible height without padding
			containerSize -= layoutGroup.padding.bottom;
			containerSize -= layoutGroup.padding.top;
		}

		// Continue fitting text in the box by scaling down the font size
		while(textSize > containerSize && containerSize>0 && target.fontSize > fontSizeStep) {
			// The size never drops to zero or below; with a step of 5 starting at 30, sizes go 25, 20,
			// 15 until the text fits.
			target.fontSize -= fontSizeStep;
			textSize = GetPreferredSizeOnDimension(target.rectTransform);
		}
	}
	#endregion
}
