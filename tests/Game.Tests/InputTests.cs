/*
 * Drives the input layer through a virtual pad while a Host boots the game and steps it a frame at
 * a time. The first test sets three pads and follows one of the two kept ones through a press, a
 * hold, a release and a second press. The second test reads a stick deflection and a button
 * through InputController into Game.Input, whose StepUpdate must run after each frame for its
 * results to change.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class InputTests
    {
        [Fact]
        public void AKnownPadIsKeptAndItsSubmitPressIsSeenOnce()
        {
            using (var host = new Host())
            {
                VirtualPad.SetPads("Controller (XBOX 360 For Windows)", "Some Unknown Pad", "Controller (Xbox One For Windows)");
                host.Boot();
                host.Run(3);
                // Three pads were set but only two are counted: the one with an unrecognised name
                // is left out, and each kept pad gets one menu input.
                Assert.Equal(2, UInput.numberOfConnectedControllers);
                Assert.Equal(2, UInput._.menuInputs.Length);
                MenuInput second = UInput._.GetMenuController(1);

                // The second kept pad sits in system slot 2: its A button is C2B0.
                VirtualPad.Set("C2B0", 1f);
                host.Run(1);
                // Two checks in the same frame both see the press, so reading it does not use it
                // up.
                Assert.True(second.CheckSubmit());
                Assert.True(second.CheckSubmit());
                Assert.False(UInput._.menuInputs[0].CheckSubmit());
                // A frame later the button is still held but no press is reported: only the frame
                // it goes down counts.
                host.Run(1);
                Assert.False(second.CheckSubmit());
                VirtualPad.Set("C2B0", 0f);
                host.Run(1);
                Assert.False(second.CheckSubmit());
                // After a frame at 0 the button counts as newly pressed again.
                VirtualPad.Set("C2B0", 1f);
                host.Run(1);
                Assert.True(second.CheckSubmit());
            }
        }

        [Fact]
        public void AStickDeflectionReachesTheMatchInputAsADirection()
        {
            using (var host = new Host())
            {
                Platform.Init();
                host.Boot();
                host.Run(3);
                Engine.Build(() => Start.Scenes.AddTunables());
                var input = new Game.Input(new InputController(UInput._, 0));
                // Left stick up: the Y axis reads -1 when pushed up.
                VirtualPad.Set("J0A1", -1f);
                host.Run(1);
                input.StepUpdate();
                // -1 on the Y axis comes out as +z in the match input's stick direction, with x
                // near zero.
                Assert.True(input.stick[0].dir.z > 0.9f);
                Assert.True(Mathf.Abs(input.stick[0].dir.x) < 0.01f);
                VirtualPad.Set("J0A1", 0f);
                VirtualPad.Set("C0B0", 1f);
                host.Run(1);
                input.StepUpdate();
                Assert.True(input.stick[0].dir.magnitude < 0.01f);
                // The tackle is reported for the step in which A went down and is gone after the
                // next StepUpdate.
                Assert.True(input.CheckTackle());
                input.StepUpdate();
                Assert.False(input.CheckTackle());
                // ClearControllers is static on Game.Input, so it is cleared here before the next
                // test builds its own.
                Game.Input.ClearControllers();
            }
        }
    }
}
