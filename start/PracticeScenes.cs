// The practice pitch of the match scene, used when the away side has no players: a pad
// (OnPitchOptions) for each switch of OnPitchOptions.switchList, the objects the drills of
// Game.PracticeModes look up under "PracticePoints" (the moving target, the barrier), and the
// tactic editor's pads. Art that is missing is a blank object.
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        /// The diameter of a pad's mark: the ball is held inside it to start the pad
        /// (OnPitchOptions.radius is half the mark's x scale).
        const float PadSize = 4f;

        /// The practice pitch. The drills are laid out for the home side playing upwards (they
        /// shoot at the goal at +z: PracticeModes._Shoot_, _Effect_, GoodStartForCross), so the
        /// pads are placed for that side too: the switches in its own half (z below 0), the
        /// drills that start from the centre inside the centre circle, each dribble at the first
        /// place of its moving target, and the shots and crosses in front of the goal they aim
        /// at. Places are game space (x, z); the pads stay 2 m or more apart.
        static void AddPracticePitch(Global global)
        {
            global.practicePoints = new GameObject("PracticePoints");
            AddTrackTarget(global.practicePoints);
            global.practiceBarriers = AddPracticeBarrier(global.practicePoints);
            GameObject pads = global.practicePoints;

            // Inside the centre circle: the drills fail once the ball is 10 m from the centre
            // spot before the shot (_PassesShort_, _ScoreFromCentre_, _ScoreLobFromCentre_). The
            // centre spot itself stays free, as the ball starts there.
            Pad(pads, OnPitchOptions.PracticeMode.ShortPasses, 0f, -6f, "PadShortPasses", Tutorial.Exercise.ShortPass);
            Pad(pads, OnPitchOptions.PracticeMode.ScoreFromCentre, 3f, 5f, "PadScoreFromCentre", Tutorial.Exercise.Shooting);
            // The lob drill fails on any bounce only in the PracLonger exercise (_ScoreLobFromCentre_),
            // the exercise it belongs to; the tutorial list has none for it.
            Pad(pads, OnPitchOptions.PracticeMode.ScoreLobFromCentre, -3f, 5f, "PadLobFromCentre", Tutorial.Exercise.PracLonger);

            // The dribbles (_Dribble_) score while the ball is near a target that starts at
            // offset + (0, 0, radius) and moves off slowly: Normal (0, 0, 14), scoring within 8 m;
            // Slow (-8, 0, 12) within 2 m; CloseControl (8, 0, 0) within 1.5 m.
            Pad(pads, OnPitchOptions.PracticeMode.Dribble, 0f, 14f, "PadDribble", Tutorial.Exercise.Dribbling);
            Pad(pads, OnPitchOptions.PracticeMode.SlowDribble, -8f, 12f, "PadSlowDribble", Tutorial.Exercise.SlowDribbling);
            Pad(pads, OnPitchOptions.PracticeMode.CloseBallControl, 8f, 0f, "PadCloseBallControl", Tutorial.Exercise.CloseBallControl);

            // Shots at the goal at +z past the practice barrier, from where the ball rests on the
            // pad: a barrier over the goal mouth (_Shoot_), a tall narrow one at z 42 to bend the
            // ball round and a low wide one at z 47 to dip it over (_Effect_). Slow shots fail, so
            // the hard shot is the power shot.
            Pad(pads, OnPitchOptions.PracticeMode.ShootHigh, -10f, 30f, "PadShootHigh", Tutorial.Exercise.PowerShot);
            Pad(pads, OnPitchOptions.PracticeMode.ShootLow, 10f, 30f, "PadShootLow", Tutorial.Exercise.ShootLow);
            Pad(pads, OnPitchOptions.PracticeMode.Swerve, 0f, 26f, "PadSwerve", Tutorial.Exercise.Swerve);
            Pad(pads, OnPitchOptions.PracticeMode.TopSpin, 0f, 34f, "PadTopSpin", Tutorial.Exercise.TopSpin);
            // The free kick is taken where the ball is put down (Referee.Update), within range.
            Pad(pads, OnPitchOptions.PracticeMode.SetKick, -18f, 22f, "PadSetKick", Tutorial.Exercise.FreeKick);
            // The crosses start beside the far penalty area (GoodStartForCross: z past 36.7, |x|
            // past 20.1) and are finished with a header or a slide (the Cross exercise's text).
            Pad(pads, OnPitchOptions.PracticeMode.ScoreWithHeaderFromCross, -27f, 45f, "PadHeaderFromCross", Tutorial.Exercise.Cross);
            Pad(pads, OnPitchOptions.PracticeMode.ScoreWithSlideFromCross, 27f, 45f, "PadSlideFromCross", Tutorial.Exercise.Cross);

            // The home side's own half. Steal, header and slide throw the ball at the centre spot
            // wherever they start; the chained passes go anywhere.
            Pad(pads, OnPitchOptions.PracticeMode.Steal, -14f, -8f, "PadSteal", Tutorial.Exercise.Steal);
            Pad(pads, OnPitchOptions.PracticeMode.Slide, 14f, -8f, "PadSlide", Tutorial.Exercise.Slide);
            Pad(pads, OnPitchOptions.PracticeMode.Header, 0f, -18f, "PadHeader", Tutorial.Exercise.Header);
            Pad(pads, OnPitchOptions.PracticeMode.ChainedPasses, -14f, -24f, "PadChainedPasses", Tutorial.Exercise.Pass);
            Pad(pads, OnPitchOptions.PracticeMode.KeeperOffHome, -26f, -30f, "PadKeeperOffHome");
            Pad(pads, OnPitchOptions.PracticeMode.KeeperOffAway, 26f, -30f, "PadKeeperOffAway");
            // Completes every tutorial (TutorialManager.CompleteAllTutorials): offered on the
            // practice pitch, so not debug-only.
            Pad(pads, OnPitchOptions.PracticeMode.DebugCompleteTutorials, 14f, -24f, "PadCompleteTutorials");
            // Score and clock cheats: debug-only, so hidden at start and never run
            // (OnPitchOptions.Start), unless --debug-pads places them as ordinary pads.
            Pad(pads, OnPitchOptions.PracticeMode.DebugEndHalf, -30f, -12f, "PadDebugEndHalf", debugOnly: !debugPads);
            Pad(pads, OnPitchOptions.PracticeMode.DebugEndMatch, -30f, -20f, "PadDebugEndMatch", debugOnly: !debugPads);
            Pad(pads, OnPitchOptions.PracticeMode.DebugHomeGoal, 30f, -12f, "PadDebugHomeGoal", debugOnly: !debugPads);
            Pad(pads, OnPitchOptions.PracticeMode.DebugAwayGoal, 30f, -20f, "PadDebugAwayGoal", debugOnly: !debugPads);

            AddTacticEditor(global);
        }

        /// A pad: the mark (its x scale is the diameter), the label "Text" showing key, and
        /// "Text2" where the switch writes its result. name is the switch's unless given.
        static OnPitchOptions Pad(GameObject parent, OnPitchOptions.PracticeMode mode, float x, float z, string key,
                                  Tutorial.Exercise exercise = Tutorial.Exercise.None, bool debugOnly = false, string name = null)
        {
            var go = Child(parent, name ?? mode.ToString());
            go.transform.position = OnPitch(x, z);
            PadLabel(go, key);
            Child(go, "Text2", typeof(TextMesh)).transform.localPosition = new Vector3(0f, 0.02f, -PadSize / 2f - 1f);
            var pad = go.AddComponent<OnPitchOptions>();
            pad.practiceMode = mode;
            pad.exercise = exercise;
            pad.debugOnly = debugOnly;
            return pad;
        }

        /// The mark and the label of a pad, lying on the grass; an empty key shows name instead.
        static LocalizedTextMesh PadLabel(GameObject pad, string key)
        {
            var mark = Child(pad, "Mark", typeof(MeshRenderer));
            mark.GetComponent<MeshRenderer>().materials = new[] { new Material((Shader)null) };
            mark.transform.localScale = new Vector3(PadSize, 1f, PadSize);
            var text = Child(pad, "Text").AddComponent<LocalizedTextMesh>();
            text.transform.localPosition = new Vector3(0f, 0.02f, 0f);
            text.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            if (key.Length > 0)
                text.key = key;
            else
            {
                text.doNotLocalize = true;
                text.text = pad.name;
            }
            return text;
        }

        /// A point on the grass, in world space (Global.MapGameToWorldSpace).
        static Vector3 OnPitch(float x, float z) =>
            Vector3.Scale(new Vector3(x, 0f, z), Object.FindObjectOfType<Tunables>().camera.environmentScale);

        /// The target the dribbles follow and the shots start from: a disc ("Quad", scaled to the
        /// scoring distance by the drill), shown only while a drill runs.
        static void AddTrackTarget(GameObject practicePoints)
        {
            var target = Child(practicePoints, "PracticeTrackTarget");
            Child(target, "Quad", typeof(MeshRenderer)).GetComponent<MeshRenderer>().materials = new[] { new Material((Shader)null) };
            target.SetActive(false);
        }

        /// The barrier of the shooting drills: "PracticeBarrier" holds the barrier set that
        /// PracticeBarrier.PlaceAt moves, tagged for UBall; in it the barrier, a unit box that
        /// ScaleToSize stretches, and its board "target". The barrier must be awake when the match
        /// starts (UBall collects the sets, PracticeBarrier keeps its size, the drill finds it),
        /// so it waits under the grass, out of the ball's reach, until a drill places it. Returns
        /// the set: the practice barriers Global shows with the practice points.
        static GameObject AddPracticeBarrier(GameObject practicePoints)
        {
            var holder = Child(practicePoints, "PracticeBarrier");
            var set = Child(holder, "PracticeBarriers", typeof(BoxCollider));
            set.tag = "BarrierSet";
            // The set counts while the ball is within a pitch length of the barrier.
            set.GetComponent<BoxCollider>().size = Vector3.one * Tunables.pitchLength * 2f;
            set.transform.position = new Vector3(0f, -3f * Tunables.pitchLength, 0f);
            var barrier = Child(set, "Barrier", typeof(BoxCollider)).AddComponent<PracticeBarrier>();
            barrier.isPractice = true;
            Child(set, "target", typeof(MeshRenderer)).GetComponent<MeshRenderer>().materials = new[] { new Material((Shader)null) };
            return set;
        }

        /// The tactic editor's pads, the children of "TacticEditor" that Captain._TacticEditor_
        /// picks by name: one for each ball area of a Tactic (0 to 11, 3 across by 4 up the pitch
        /// from the home goal) at the area's centre, where the editor puts the ball; one for each
        /// set play at its spot; "I1", the interpolation switch, and the "Save" and "Revert" marks
        /// beside the left touch line. They cover the whole pitch, so they are there only in the
        /// editor (Global.tacticEditor), which hides the practice pads.
        static void AddTacticEditor(Global global)
        {
            var editor = new GameObject("TacticEditor");
            float w = Tunables.pitchWidth, l = Tunables.pitchLength;
            const OnPitchOptions.PracticeMode area = OnPitchOptions.PracticeMode.TacticEditor_SelectArea;
            for (int a = 0; a < Tactic.BallAreas; a++)
                Pad(editor, area, (a % 3 - 1) * 2f * w / 3f, (a / 3 - 1.5f) * l / 2f, string.Empty, name: a.ToString());
            // Kick-off either side of the centre spot; goal kicks at the goal areas; corners.
            Pad(editor, area, -5f, 0f, string.Empty, name: "TKO");
            Pad(editor, area, 5f, 0f, string.Empty, name: "DKO");
            Pad(editor, area, 0f, -(l - 5.5f), string.Empty, name: "TGK");
            Pad(editor, area, 0f, l - 5.5f, string.Empty, name: "DGK");
            Pad(editor, area, -(w - 2f), -(l - 2f), string.Empty, name: "DCL");
            Pad(editor, area, -(w - 2f), l - 2f, string.Empty, name: "TCL");
            Pad(editor, area, w - 2f, -(l - 2f), string.Empty, name: "DCR");
            Pad(editor, area, w - 2f, l - 2f, string.Empty, name: "TCR");
            Pad(editor, OnPitchOptions.PracticeMode.TacticEditor_Interpolation, -(w + 4f), -8f, "PadTacticInterpolation", name: "I1");
            foreach (var (name, key, z) in new[] { ("Save", "PadTacticSave", 0f), ("Revert", "PadTacticRevert", 8f) })
            {
                var mark = Child(editor, name);
                mark.transform.position = OnPitch(-(w + 4f), z);
                PadLabel(mark, key);
            }
            editor.SetActive(global.tacticEditor);
        }
    }
}
