/*
 * Empty ProcMessage subclass; only its type sets it apart from other messages.
 */
using UnityEngine;

public class Audio_FadeIn : ProcMessage
{
    public Audio_FadeIn() : base() { }
}
