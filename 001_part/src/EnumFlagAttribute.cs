using UnityEngine;

/// <summary>Marks an enum field as a set of flags, for the inspector to show one tick box per value under the label.</summary>
public class EnumFlagAttribute : PropertyAttribute {
	public string label;

	public EnumFlagAttribute(string label) {
		this.label = label;
	}
}
