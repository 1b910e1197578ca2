// The cup's screens of the menu scene.
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        static void AddCupScreens(MenuScreenManager menus)
        {
        }
    }
}
