/*
 * A serializable UnityEvent with no arguments, so Unity can store and show it as a field.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class OnSelectionChangedEvent : UnityEvent
{ }
