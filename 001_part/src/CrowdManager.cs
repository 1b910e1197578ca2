/*
 * Drives the home and away crowd animations. Each tagged follower object gets its leader's
 * material, so swapping the leader's atlas texture or stepping its animation changes every
 * follower that shares the material. Other code reaches the manager through the static _ set in
 * Awake.
 */
using UnityEngine;

public class CrowdManager : MonoBehaviour {
	
	public static CrowdManager _ { get; private set; }
	
	public Crowd homeCrowdLeader;
	[Tag]
	public string homeCrowdTag;

	[Space(5)]
	public Crowd awayCrowdLeader;
	[Tag]
	public string awayCrowdTag;

	public CrowdManager() : base() { }

	private void Awake()
	{
		_ = this;
	}
	
	private void Start()
    {
		SetTaggedLeader(homeCrowdTag, homeCrowdLeader);
		SetTaggedLeader(awayCrowdTag, awayCrowdLeader);
    }

	private void SetTaggedLeader(string tag, Crowd leader)
	{
		// Followers without a MeshRenderer are skipped, and the others receive the leader's
		// material as a shared material.
		var followers = GameObject.FindGameObjectsWithTag(tag);
		foreach (var follower in followers)
		{
			var rend = follower.GetComponent<MeshRenderer>();
			if (rend != null)
			{
				rend.sharedMaterial = leader.material;
			}
		}
	}
	
	public void StepUpdate()
	{
		homeCrowdLeader.StepUpdate();
		awayCrowdLeader.StepUpdate();
	}
	
	public void SetSupporters(string homeCrowd, string awayCrowd, bool playImmediately = false)
	{
		homeCrowdLeader.atlas = ResourcesLoader.LoadCrowdAtlas(homeCrowd);
		homeCrowdLeader.material.mainTexture = homeCrowdLeader.atlas;
		awayCrowdLeader.atlas = ResourcesLoader.LoadCrowdAtlas(awayCrowd);
		awayCrowdLeader.material.mainTexture = awayCrowdLeader.atlas;
		if (playImmediately)
		{
			Play();
		}
	}
	
	public void Play()
	{
		homeCrowdLeader.Play();
		awayCrowdLeader.Play();
	}
}
