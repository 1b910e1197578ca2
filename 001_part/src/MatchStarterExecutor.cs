using UnityEngine;

/// <summary>A button's target in the scene: starts free practice through MatchStarter.</summary>
public class MatchStarterExecutor : MonoBehaviour
{
    public void StartPractice()
    {
        MatchStarter.StartPractice(false);
    }
}
