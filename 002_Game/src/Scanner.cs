using UnityEngine;
using Torteren.Platform.Unity.NWP.Types;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// Contains animation and scanner API
/// </summary>
public static class Scanner
{
    //constants for the indices in the pods as I don't have a systems for named Constants yet.
    const int BALL_INDEX = 8;
    /// <summary>
    /// Scanner sprite indices for the joystick player's dot and the ball's dot, passed to
    /// BuildScannerDot.
    /// </summary>
    const int JOYSTICKER_INDEX = 7;
    /// <summary>
    /// loops through the indices for the pods and calls PlayerDots to update each pod.
    /// </summary>
    /// <param name="spriteIndex"></param>
    /// <returns></returns>
    private static int HomeDots(int spriteIndex )
    {
        return TeamDots(spriteIndex, Game.Captain.home);
    } 
    
    private static int AwayDots(int spriteIndex)
    {
        return TeamDots(spriteIndex, Game.Captain.away);

    }

    /// <summary>
    /// Draws one dot per team slot from spriteIndex onward and returns the next free index. It
    /// always advances by 11, whatever Tunables.MaxTeamSize is.
    /// </summary>
    private static int TeamDots(int spriteIndex, Game.Captain captain )
    {
        for (int i = 0; i < Tunables.MaxTeamSize; i++)
        {
            Game.Player player = captain.team[i];
            PlayerDot(spriteIndex + i, player, captain.data.scannerDotIndex);
        }
        return spriteIndex + 11;

    }

    /// <summary>
    /// Update the sprite vertex positions according to the player position
    /// Or put it off the screen if they are not in use.
    /// </summary>
    /// <param name="spriteIndex"></param>
    /// <param name="player"></param>
    /// <param name="scannerDotIndex"></param>
    /// <returns></returns>
    private static int PlayerDot(int spriteIndex, Game.Player player, int scannerDotIndex)
    {
        // Only players in play and not outside the pitch by more than the -5 margin are drawn. Any
        // other slot has its dot cleared, so a slot never shows a stale position.
        if (player != null && player.inPlay && !player.IsOutsidePitch(-5f))
        {
            // Pitch positions are divided by pitch width and length. For example, x 34 on a pitch
            // 68 wide gives 0.5.
            FastHud._.BuildScannerDot(FastHud._.scannerDotHandles[spriteIndex], scannerDotIndex,
                                     new Vector2(player.pos.x / Tunables.pitchWidth, player.pos.z / Tunables.pitchLength), 1f);
        }
        else
        {
            FastHud._.ClearElement(FastHud._.scannerDotHandles[spriteIndex]);
        }
        return spriteIndex + 1;

    }

    /// <summary>
    /// updates the pod for the ball position
    /// </summary>
    /// <param name="spriteIndex"></param>
    /// <returns></returns>
    private static int BallDot(int spriteIndex)
    {

        Vector3 ballPos = Game.Ball._.pos;

        // The ball dot is drawn at scale 1.25, larger than the player dots at 1.
        FastHud._.BuildScannerDot(FastHud._.scannerDotHandles[spriteIndex++], BALL_INDEX,
                                 new Vector2(ballPos.x / Tunables.pitchWidth, ballPos.z / Tunables.pitchLength), 1.25f);
        return spriteIndex;

    }

    /// <summary>
    /// Using the captain's function produce pod, or update it to a safe off screen position
    /// after discovering the joystick player for this captain
    /// </summary>
    /// <param name="spriteIndex"></param>
    /// <returns></returns>
    private static int JoystickDotHome(int spriteIndex)
    {
        Game.Player joyPlayer = Game.Captain.home.joyPlayer;

        // With no joystick player the dot is still built, but at the offscreen position, so its
        // sprite slot keeps a fixed place.
        Vector3 pos = FastHud._.offscreen;

        if (joyPlayer != null)
        {
            pos = joyPlayer.pos;
        }

        FastHud._.BuildScannerDot(FastHud._.scannerDotHandles[spriteIndex++], JOYSTICKER_INDEX,
                                 new Vector2(pos.x / Tunables.pitchWidth, pos.z / Tunables.pitchLength), 1f);
        return spriteIndex;

    }
    /// <summary>
    /// Duplicate of above functionality,  but for Away captain and players.
    /// </summary>
    /// <param name="spriteIndex"></param>
    /// <returns></returns>

    private static int JoystickDotAway(int spriteIndex)
    {
        Game.Player joyPlayer = Game.Captain.away.joyPlayer;
        
        Vector3 pos = FastHud._.offscreen;

        if (joyPlayer != null)
        {
            pos = joyPlayer.pos;
        }

        FastHud._.BuildScannerDot(FastHud._.scannerDotHandles[spriteIndex++], JOYSTICKER_INDEX,
                                 new Vector2(pos.x / Tunables.pitchWidth, pos.z / Tunables.pitchLength), 1f);
        return spriteIndex;

    }

    /// <summary>
    /// Call the graphics update for the scanner elements.
    /// </summary>
    public static void StepUpdate()
    {
        int spriteIndex;

        //little hack to only update if needed.
        for (int subMsh = 0; subMsh < FastHud._.dirty.Length; subMsh++)
        {
            if (FastHud._.dirty[subMsh])
            {
                FastHud._.mesh.SetTriangles(FastHud._.triangles[subMsh], subMsh);
                FastHud._.dirty[subMsh] = false;
            }
        }
        if (!FastHud._.scannerHidden)
        {
            // The order fixes which handle each dot uses: two joystick dots, then home, then away,
            // then the ball. Changing it swaps sprites between dots.
            spriteIndex = 0;
            spriteIndex = JoystickDotHome(spriteIndex);
            spriteIndex = JoystickDotAway(spriteIndex);
            spriteIndex = HomeDots(spriteIndex);
            spriteIndex = AwayDots(spriteIndex);
            spriteIndex = BallDot(spriteIndex);
        }

    }

    public static void Show(bool status)
    {
        if (FastHud._ != null)
            FastHud._.ShowScanner(status);
    }
}
