/*
 * Once more than time seconds have passed since Start, each Update either starts an AI-versus-AI
 * match or loads the named scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Reloader : MonoBehaviour {

    public string scene;
    public bool startMatch;

    public float time;
    float	startTime;
    void	Start() {
        startTime = Time.time;
    }

    void	Awake() {
        Debug.Log ("!");
    }

    public void Update() {
        if (Time.time - startTime > time) {
            if (startMatch) {
                MatchStarter.StartAIvsAI ();
            } else {
                SceneManager.LoadScene(scene);
            }
        }
    }
}
