/*
 * Behaviour that destroys its own game object as soon as it wakes.
 */
using Torteren.Platform.Unity.Serialisation;
using UnityEngine;
using Logic;
using Un = UnityEngine;
using Logger = Torteren.NLogger;

public class TeamsTester : ProcBehaviour {
	void Awake()
	{
		Destroy(gameObject);
	}
}
