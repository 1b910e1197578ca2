/*
 * Coroutine startup step: it reads configuration.bin from StreamingAssets through WWW, copies its
 * bytes to Configuration.Manager.savePath, and then loads the scene at build index 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PreInitialisation : MonoBehaviour
{
	// Use this for initialization
	IEnumerator Start ()
	{
        Debug.Log("$WHITE PRE INIT START");
        string path = "file:///" + Application.dataPath + "/StreamingAssets/configuration.bin";
        var data = new WWW(path);
        // Suspends until the request completes, so bytes and error are final.
        yield return data;
        if (!string.IsNullOrEmpty(data.error))
        {
            // Throwing ends the coroutine, so no file is written and no scene is loaded.
            throw new Exception("Could not load configuration file");
        }
        Debug.Log("$CYAN CONFIG copy to "+Configuration.Manager.savePath);
	    File.WriteAllBytes(Configuration.Manager.savePath,data.bytes);
        Debug.Log("!!!!LOADING MATCH SCENE2...");
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
    }
	
}
