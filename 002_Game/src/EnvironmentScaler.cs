/*
 * Singleton that blends its scale from one toward the game-to-world mapping of Vector3.one by the
 * skew fraction.
 */
using UnityEngine;
	
public class EnvironmentScaler : MonoBehaviour
{
	public static EnvironmentScaler _;
	
	float skew;
	
	void Awake()
	{
		_ = this;
	}
	public void Skew(float s)
	{
		skew = s;
	}
	
	void Update()
	{
		if (skew != 0)
			transform.localScale = Vector3.Lerp(Vector3.one, Global._.MapGameToWorldSpace(Vector3.one), skew);
		else
			transform.localScale = Vector3.one;
	}
}
