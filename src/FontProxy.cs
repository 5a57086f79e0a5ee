/*
 * Serializable pairing of a string key with a UIFont.
 */
using UnityEngine;
using System;

[Serializable]
public class FontProxy
{
	public string Key;
	public UIFont Font;
}
