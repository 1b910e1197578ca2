/*
 * Builds the animation database, either by loading a saved binary file or by playing each listed
 * animator state step by step and recording the results. When loading is skipped or fails,
 * Callibrate plays each state and records body position, a foot-derived contact position and
 * contact events. Contact events reach the loop through ContactType, and only a call made while
 * anim.Update runs in that loop is recorded for that step. Callibrate runs as a proc on
 * procThread: Start runs it at once, or in slow mode StepUpdate drives it one animator step per
 * call. The result is published to UAnimData.mDB and the object is then deactivated.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using Centre.Serialization;
using Procedural;
using Procedural.IEnum;

public class AnimationDataTool : MonoBehaviour 
{
	/// <summary>
	/// Assigned only in slow mode; otherwise it stays null.
	/// </summary>
	public static AnimationDataTool _;

	private AnimDB mDB = new AnimDB();
	private Animator anim;

	/// <summary>
	/// Entries prefixed "-" are skipped; if any entry is prefixed "+", only the "+" entries are
	/// recorded.
	/// </summary>
	public string[] animList;

	public bool slow;

	/// <summary>
	/// When true, animations are still sampled, but the database is neither published nor written
	/// to disk.
	/// </summary>
	public bool testOnly = false;

	private ProcThread procThread;
	
	private string currentAnimName;
	private int currentAnimIndex = 0;

	/// <summary>
	/// Rises by one for each non-catch contact whose flag 4 is clear, and resets when a flag-8
	/// frame arrives; a nonzero value after a clip aborts calibration.
	/// </summary>
	private int expectRelease = 0;
	private float currentTime;

	private int currentContactType;
	private bool currentContactTypeSet = false;

	public int startAtFrame;
	
	string calibFile;

	void Awake()
	{
		if( slow )
			_ = this;
		calibFile = Application.dataPath + "/StreamingAssets/animation.bin";
	}

	void Start () 
	{
		procThread = new ProcThread();
		procThread.AddProc(procThread._DoNothing_());

		Debug.Log("#AnimationDataTool 0 Start");
		// Another instance already provided the database, so this duplicate removes itself.
		if (UAnimData.mDB != null)
		{
			Destroy(this.gameObject);
			Debug.Log("#AnimationDataTool 1 Start mDB != null");
		}
		else
		{
			Debug.Log("#AnimationDataTool 2 Start else");
			anim = GetComponent<Animator>();
			// AlwaysAnimate keeps the animator sampling even when nothing renders it, and
			// disabling root motion stops the transform from drifting during sampling.
			anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			anim.updateMode = AnimatorUpdateMode.Normal;
			anim.applyRootMotion = false;
			Debug.Log("#AnimationDataTool 3 Start before Callibrate");
			// A nonzero startAtFrame defers calibration to StepUpdate, which only starts it in
			// slow mode.
			if (startAtFrame == 0)
			{
				procThread.AddProc(Callibrate(!slow));

				procThread.ProcExec();

			}
			Debug.Log("#AnimationDataTool 4 Start after Callibrate");
		}
		Debug.Log("#AnimationDataTool 5 Start end");
	}

	public void StepUpdate()
	{
		if( procThread == null)
			return;
		if (slow)
		{
			if (startAtFrame > 0 && Game.Frame.frameCount == startAtFrame) //debug startup
				procThread.AddProc(Callibrate(!slow));
			procThread.ProcExec();
		}
	}

	public void ContactType(int i)
	{
		currentContactType = i;
		currentContactTypeSet = true;
	}

	/// <summary>
	/// The low two bits choose the point. With the left foot at (0,0,1) and the right at (0,0,0),
	/// type 1 gives (0,0,0.11), type 2 gives (0,0,0.89), and types 0 and 3 give the midpoint
	/// (0,0,0.5). A missing foot bone gives zero.
	/// </summary>
	public static Vector3 GetContactPosition(int type, Animator anim)
	{
		Transform left = anim.GetBoneTransform(HumanBodyBones.LeftFoot);
		Transform right = anim.GetBoneTransform(HumanBodyBones.RightFoot);
		if (left == null || right == null)
			return Vector3.zero;
		Vector3 pos = Vector3.zero;

		switch (type & 3)
		{
			case 1:
				Vector3 dir = left.position - right.position;
				pos = dir.normalized * 0.11f + right.position;
				break;

			case 2:
				pos = (right.position - left.position).normalized * 0.11f + left.position;
				break;
			case 3:
				pos = (left.position + right.position) / 2;
				break;
			default:
				pos = (left.position + right.position) / 2;
				break;
		}

		return pos;
	}

	IEnumerable Callibrate(bool fast)
	{
		yield return ProcThread.initialised;

		if (!ProjectGlobals.Debug.recalibrate)
		{
			ProjectGlobals.Debug.recalibrate = false;

			bool ok = true;
			try
			{
				Debug.Log("$GREEN 1");
				using (FileStream streamPtr = File.OpenRead(calibFile))
				{
					Debug.Log("$GREEN 2");
					using (BinaryReader reader = new BinaryReader(streamPtr))
					{
						Debug.Log("$GREEN 3");
						Debug.Log("!!!! Loading calibration file");
						mDB.Deserialize(reader);
						Debug.Log("$GREEN 4");
					}
				}
				foreach (AnimDB.AnimInfo info in mDB.anims)
				{
					UPlayer.Anims.hash(info.name);
				}
			}
			catch
			{
				Debug.Log("$RED 5");
				ok = false;
			}

			if (ok)
			{
				UAnimData.mDB = mDB;
				gameObject.SetActive(false);
				yield return procThread._DoNothing_();
				yield break;
			}
		}
		else
			ProjectGlobals.Debug.recalibrate = false;


		// Rewrites animList in place: {"Run","+Kick"} becomes {"-Run","Kick"}, so later runs see
		// only the "-" prefixes.
		bool solo = false;
		foreach (string s in animList)
			if (s.StartsWith("+"))
				solo = true;
		if (solo)
		{
			int ci = 0;
			foreach (string s in animList)
			{
				if(!s.StartsWith("+"))
					animList[ci] = "-" + animList[ci];
				else
					animList[ci] = animList[ci].Substring(1);
				ci++;
			}
		}

		// index walks animList, while currentAnimIndex counts only recorded entries, so it matches
		// positions in mDB.anims and ContactInfo.animIdx.
		int index = 0;
		currentAnimIndex = 0;
		while (ProcThread.current.Loop())
		{
			if (index >= animList.Length)
			{
				break;
			}

			currentAnimName = animList[index];
			if( currentAnimName.StartsWith("-") == false)
			{

				AnimDB.AnimInfo animInfo = new AnimDB.AnimInfo();
				mDB.anims.Add(animInfo);

				currentTime = 0;

				anim.Play(currentAnimName);
				// A zero-length update applies the Play call, so the state info read by the loop
				// condition belongs to the new state.
				anim.Update(0f);

				animInfo.name = currentAnimName;
				animInfo.hash = Animator.StringToHash(currentAnimName);
				int numFrames = 0;

				var rootMotion = new List<Vector3>();
				var ballMotion = new List<Vector3>();

				float timestep = Platform.fixedDeltaTime;

				
				
				// Runs at least one step. currentContactType keeps its last value between steps
				// and clips, so ballMotion keeps using the last contact type seen.
				do
				{
					currentContactTypeSet = false;
					anim.Update(timestep);
					if (currentContactTypeSet)
					{
						Vector3 pos = GetContactPosition(currentContactType, anim);

						if ((currentContactType & 8) == 0) // NOT catch frame
						{
							AnimDB.ContactInfo contact = new AnimDB.ContactInfo();
							mDB.contacts.Add(contact);

							contact.animIdx = currentAnimIndex;
							contact.time = currentTime;
							contact.position = pos;
							contact.flags = currentContactType;

							if ((currentContactType & 4) == 0)        // release frame
							{
								expectRelease++;
							}
						}
						else
						{
							mDB.anims[currentAnimIndex].ballReleaseTime = currentTime;
							expectRelease = 0;
						}
					}

					rootMotion.Add(anim.bodyPosition);
					var pos2 = GetContactPosition(currentContactType, anim);
					ballMotion.Add(pos2);

					currentTime += timestep;
					numFrames++;

					// In fast mode the whole list is sampled within one ProcExec; otherwise each
					// animator step costs one execution.
					if (!fast)
						yield return null;
				} while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

				// Equals steps times timestep; for example, 50 steps of 0.02 gives 1.0.
				animInfo.clipLength = currentTime;
				mDB.anims[currentAnimIndex].ballMotion = ballMotion.ToArray();
				mDB.anims[currentAnimIndex].rootMotion = rootMotion.ToArray();

				UPlayer.Anims.hash(mDB.anims[currentAnimIndex].name);


				
				if (expectRelease > 0)
					throw new System.Exception("No release provided after catch " + currentAnimName);
				currentAnimIndex ++;

			}
			index ++;


		}



		if (testOnly == false)
		{
			mDB.Round();
			mDB.Dump();

			UAnimData.mDB = mDB;

			using (FileStream streamPtr = File.OpenWrite(calibFile))
			{
				using (BinaryWriter writer = new BinaryWriter(streamPtr))
				{
					mDB.Serialize(writer);
				}
			}
		}

		gameObject.SetActive(false);
			
		yield return procThread._DoNothing_();
	}
}
