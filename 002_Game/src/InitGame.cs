/*
 * Unity component that calls GameConfiguration.Init from Awake, before any Start runs.
 */
using UnityEngine;

public class InitGame : MonoBehaviour
{
	void Awake ()
	{
			GameConfiguration.Init();
	}
}
