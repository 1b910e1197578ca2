/*
 * Moves this object under the scene object named "DynSkew" when it starts.
 */
using UnityEngine;

public class UnParent : MonoBehaviour {
    private void Start() {
        transform.parent = GameObject.Find("DynSkew").transform;
    }
}
