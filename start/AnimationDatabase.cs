// The animation contact database (UAnimData.mDB) built in code, as a calibration would record it:
// each clip's length, ball release time and, at 60 frames a second, root motion and ball (hand or
// foot) motion, offsets from the player's start in its facing frame (x right, y up, z forward),
// in straight lines between a few keys; and the contacts the keeper's search plays to meet the
// ball. AnimationDataTool loads the file from Assets/StreamingAssets/animation.bin.
using System.IO;
using UnityEngine;

namespace Start
{
    public static class AnimationDatabase
    {
        const int FramesPerSecond = 60;
        // Contact bits as AnimationDataTool records them: 1 right foot, 2 left foot, 3 both feet
        // or hands; 4 a touch that does not hold the ball. A hold ends at the clip's ballReleaseTime.
        const int RightFoot = 1, Hands = 3, Touch = 4;
        const int Deflection = (int)AnimDB.ContactInfo.Flag.DEFLECTION, Vestigial = (int)AnimDB.ContactInfo.Flag.VESTIGIAL;

        /// Writes the database with AnimDB.Serialize.
        public static void Write(string path)
        {
            using (var w = new BinaryWriter(File.Create(path)))
                Build().Serialize(w);
        }

        public static AnimDB Build()
        {
            var db = new AnimDB();
            Vector3 ready = new Vector3(0, 1, 0.3f), chest = new Vector3(0, 1.1f, 0.25f);

            // The keeper's catches, first: Game.Animations.StaticAnims CATCH = 0, CATCH_LOW = 1.
            Catch(db, "GK_CATCH", 0.8f, 0.1f, new Vector3(0, 1.2f, 0.4f), chest);
            Catch(db, "GK_CATCH_LOW", 1f, 0.15f, new Vector3(0, 0.2f, 0.5f), chest);
            Catch(db, "GK_CATCH_HIGH", 1f, 0.35f, new Vector3(0, 2.3f, 0.3f), chest);

            // Dives, left (x < 0) and right: the body moves 1.3 to the side by the catch and stays.
            for (int side = -1; side <= 1; side += 2)
            {
                string name = side < 0 ? "GK_DIVE_LEFT" : "GK_DIVE_RIGHT";
                Vector3 body = new Vector3(1.3f * side, 0, 0.2f);
                Vector3 low = new Vector3(2f * side, 0.25f, 0.3f);
                int a = Anim(db, name + "_LOW", 1.4f, 1.4f, Keys((0, Vector3.zero), (0.4f, body)),
                    Keys((0, ready), (0.4f, low), (0.8f, body + new Vector3(0, 0.25f, 0.3f))));
                Contact(db, a, 0.4f, low, Hands);
                // The high dive catches at 1.6 m and, stretching on, can only tip the ball at 2.1 m.
                Vector3 high = new Vector3(1.8f * side, 1.6f, 0.3f), tip = new Vector3(2.3f * side, 2.1f, 0.3f);
                a = Anim(db, name + "_HIGH", 1.5f, 1.5f, Keys((0, Vector3.zero), (0.45f, body)),
                    Keys((0, ready), (0.45f, high), (0.55f, tip), (0.95f, body + new Vector3(0, 0.3f, 0.3f))));
                Contact(db, a, 0.45f, high, Hands);
                Contact(db, a, 0.55f, tip, Hands | Touch | Deflection);
            }

            // The outfield clips the code plays by name: no root motion; their touches are
            // vestigial, so the keeper's search leaves them out.
            Vector3 overHead = new Vector3(0, 2.1f, -0.15f), thrown = new Vector3(0, 2.2f, 0.35f);
            Contact(db, Anim(db, "throw_in", 1.2f, 0.6f, null, Keys((0, overHead), (0.3f, overHead), (0.6f, thrown), (1.2f, new Vector3(0, 1.5f, 0.5f)))),
                0, overHead, Hands | Vestigial);
            Vector3 kick = new Vector3(0.1f, 0.11f, 0.35f);
            Contact(db, Anim(db, "PL_KICK", 0.6f, 0.25f, null, Keys((0, new Vector3(0.15f, 0.1f, -0.3f)), (0.25f, kick), (0.6f, new Vector3(0.15f, 0.1f, 0.2f)))),
                0.25f, kick, RightFoot | Touch | Vestigial);
            Vector3 head = new Vector3(0, 1.85f, 0.2f);
            Contact(db, Anim(db, "PL_HEADER_01", 0.7f, 0.3f, null, Keys((0, new Vector3(0, 1.75f, 0)), (0.3f, head), (0.7f, new Vector3(0, 1.75f, 0.05f)))),
                0.3f, head, Touch | Vestigial);
            Vector3 volley = new Vector3(0.2f, 1.3f, 0.3f);
            Contact(db, Anim(db, "scissor_kick", 1.2f, 0.45f, null, Keys((0, new Vector3(0.15f, 0.1f, 0)), (0.45f, volley), (1.2f, new Vector3(0.1f, 0.3f, 0.2f)))),
                0.45f, volley, RightFoot | Touch | Vestigial);
            Anim(db, "PL_WAIT_AIR_BALL", 1f, 0, null, null);
            Anim(db, "tackleA", 0.8f, 0, null, null);
            Anim(db, "tackleC", 0.9f, 0, null, null);
            Anim(db, "tackleC_quick", 0.5f, 0, null, null);
            Anim(db, "tackleC_failed", 1.3f, 0, null, null);
            Anim(db, "PL_STEAL", 0.7f, 0, null, null);
            Anim(db, "tackledFallC", 1.6f, 0, null, null);

            db.Round();
            return db;
        }

        /// A standing catch: the hands meet the ball at the contact and bring it to the chest.
        static void Catch(AnimDB db, string name, float length, float time, Vector3 at, Vector3 chest)
        {
            Contact(db, Anim(db, name, length, length, null, Keys((0, at), (time, at), (time + 0.3f, chest))), time, at, Hands);
        }

        /// Adds a clip and returns its index; null keys give zero motion.
        static int Anim(AnimDB db, string name, float length, float release, (float t, Vector3 p)[] root, (float t, Vector3 p)[] ball)
        {
            db.anims.Add(new AnimDB.AnimInfo
            {
                hash = Animator.StringToHash(name), name = name, clipLength = length, ballReleaseTime = release,
                rootMotion = Frames(length, root), ballMotion = Frames(length, ball),
            });
            return db.anims.Count - 1;
        }

        static void Contact(AnimDB db, int anim, float time, Vector3 position, int flags)
        {
            db.contacts.Add(new AnimDB.ContactInfo { animIdx = anim, time = time, position = position, flags = flags });
        }

        /// Times (seconds) with the position reached then.
        static (float t, Vector3 p)[] Keys(params (float t, Vector3 p)[] keys) { return keys; }

        /// One sample a frame from time 0 to the clip's end, in straight lines between the keys and
        /// held after the last.
        static Vector3[] Frames(float length, (float t, Vector3 p)[] keys)
        {
            var frames = new Vector3[Mathf.RoundToInt(length * FramesPerSecond) + 1];
            for (int i = 0; keys != null && i < frames.Length; i++)
            {
                float t = (float)i / FramesPerSecond;
                int k = 0;
                while (k + 1 < keys.Length && t > keys[k + 1].t) k++;
                frames[i] = k + 1 == keys.Length ? keys[k].p
                    : Vector3.Lerp(keys[k].p, keys[k + 1].p, (t - keys[k].t) / (keys[k + 1].t - keys[k].t));
            }
            return frames;
        }
    }
}
