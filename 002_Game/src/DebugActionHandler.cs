/*
 * Each frame, polls the menu controllers while a MenuMaster instance exists, or otherwise the
 * in-game controllers while a Global instance exists, for a debug input sequence, and hands each
 * result to CheckAndPerform.
 */
using Obbetia.Tools;
using UnityEngine;

public class DebugActionHandler : MonoBehaviour
{
  private bool justSwitched = false;

  public void Update()
  {
    if(MenuMaster._ != null)
    { // MENU
      for (int c = 0; c < UInput._.menuInputs.Length; c++)
      {
        MenuInput controller = UInput._.menuInputs[c];
        CheckAndPerform(controller != null && controller.CheckDebugSequence());
      }
    }
    else if(Global._ != null)
    {
      for(int c = 0; c < Game.Input.controllers.Count; c++)
      {
        Game.Input controller = Game.Input.controllers[c];
        CheckAndPerform(controller != null && controller.CheckDebugSequence());
      }
    }
  }

  /// <summary>
  /// Edge trigger: Perform runs only on a true call that follows a false one. A held sequence keeps
  /// justSwitched set, and any false call, including one for a null controller, clears it.
  /// </summary>
  private void CheckAndPerform(bool triggers)
  {
    if (triggers)
    {
      if (!justSwitched)
      {
        Perform();
      }
      justSwitched = true;
    }
    else
    {
      justSwitched = false;
    }
  }

  private void Perform()
  {
  }
}
