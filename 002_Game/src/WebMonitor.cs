/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;
using Assets.Code.Debug.WebServer;

public class WebMonitor : MonoBehaviour
{
}
