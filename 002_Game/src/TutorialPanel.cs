/*
 * Shows a tutorial panel that cycles through its textures while the ball lies over it. _Base_
 * polls the ball position, and when the ball is over the panel it runs _WhileActivated_. That proc
 * shows the text, makes the panel opaque and steps through the textures, then dims the panel and
 * resets to the first texture once the ball leaves. The procs advance only when StepUpdate is
 * called, the component is active and enabled, and the away team has no players.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialPanel : ProcBehaviour
{
    public float timePerFrame = 0.5f;
    public MeshRenderer panel, text;
    public Texture[] textures;
    int current;
   
    float lastSwitch;


    protected void Awake()
    {
        // Registers in Awake, so OnPitchTutorial._ must already be assigned by then.
        OnPitchTutorial._.RegisterPanel(this);
    }

    // Use this for initialization
    protected void Start ()
    {
        // The text draws above the panel. It stays hidden until the panel is activated.
        text.sortingOrder = 0;
        panel.sortingOrder = -1;

        panel.material.mainTexture = textures[0];
        text.gameObject.SetActive(false);
        AddProc(_Base_());
	}

    IEnumerable _WhileActivated_()
	{
        yield return initialised;
        text.gameObject.SetActive(true);
        lastSwitch = Platform.gameTime;

        Color c = panel.material.color;
        c.a = 1;
        panel.material.color = c;

        float time = timePerFrame*2;
        current = 0;

        while (Loop(50) && BallIsOnPanel())
        {
            // The first texture stays twice as long: with 0.5, texture 0 shows for 1.0 seconds and
            // each other texture for 0.5.
            if(current == 0)
            {
                time = timePerFrame * 2;
            }
            else
            {
                time = timePerFrame;
            }
            if (Platform.gameTime - lastSwitch > time)
            {
                lastSwitch = Platform.gameTime;

                // Wraps back to texture 0 after the last one. An empty textures array would throw
                // here, and already at Start.
                current = (current + 1) % textures.Length;

                panel.material.mainTexture =  textures[current];

            }

            yield return null;

        }

        // Reuses the colour read on entry, so only alpha changes, dropping to a quarter.
        c.a = 0.25f; 
        panel.material.color = c;
        panel.material.mainTexture = textures[0];
        current = 0;
        text.gameObject.SetActive(false);

    }

    IEnumerable _Base_()
	{
        yield return initialised;

        while( Loop(50) )
		{
             if( BallIsOnPanel() )
			 {
                 // The loop yields the activated proc, so polling resumes only after the ball has
                 // left the panel.
                 yield return _WhileActivated_();
			 }
             yield return null;
        }

    }

    public void StepUpdate()
    {
        if (isActiveAndEnabled)
        {
            if(Game.Captain.away.noPlayers)
                ProcExec();
        }
    }

    private bool BallIsOnPanel()
    {
        
		// Compares only x and z against the renderer's world bounds, so the ball's height never
		// matters.
		Vector3 worldPosn = Global._.MapGameToWorldSpace(Game.Ball._.pos.ZeroY());

        if (worldPosn.x >= panel.bounds.min.x && worldPosn.x <= panel.bounds.max.x && worldPosn.z >= panel.bounds.min.z && worldPosn.z <= panel.bounds.max.z)
        {
			return true;
        }
        return false;
    }

    
}
