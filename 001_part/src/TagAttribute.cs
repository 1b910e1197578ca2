using UnityEngine;

/// <summary>Marks a string field as holding a GameObject tag, for the inspector to offer the scene's tags.</summary>
public class TagAttribute : PropertyAttribute {
}
