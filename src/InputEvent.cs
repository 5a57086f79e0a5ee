/*
 * Serializable record pairing an input button with an elapsed time.
 */
using System;
using UnityEngine;
using InControl;

[Serializable]
public class InputEvent
{
    public InputButton Button;
    public float TimeSince;

    public InputEvent()
    {
    }
}
