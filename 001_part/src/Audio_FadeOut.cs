/*
 * Empty ProcMessage subclass; only its type sets it apart from other messages.
 */
using UnityEngine;

public class Audio_FadeOut : ProcMessage
{
    public Audio_FadeOut() : base() { }
}
