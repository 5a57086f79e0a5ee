using System;
using System.Collections.Generic;
using Fentera.Data;

/// <summary>
/// One save slot of the profile collection: its profile (null while the slot is empty), and
/// whether it is played with mods and which.
/// </summary>
[Serializable]
public class SlotData
{
	public ProfileData ProfileData;

	public bool UsesMods;

	public List<ModData> Mods = new List<ModData>();
}
