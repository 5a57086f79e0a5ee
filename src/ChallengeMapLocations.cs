using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The places of the challenge map, on the children of this object.
/// </summary>
public class ChallengeMapLocations : MonoBehaviour
{
	public IEnumerable<ChallengeMapLocation> AllLocations
	{
		get { return GetComponentsInChildren<ChallengeMapLocation>(true); }
	}
}
