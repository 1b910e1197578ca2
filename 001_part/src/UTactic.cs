/*
 * Keeps the first instance as a static singleton across scene loads, destroying later copies, and
 * holds TextAsset tactics.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class UTactic : MonoBehaviour
{
    public List<TextAsset> tactics;
    public static UTactic _;

    void Awake()
    {
        if (_ != null)
        {
            Destroy(gameObject);
            return;
        }
        _ = this;
        DontDestroyOnLoad(gameObject);
    }
}
