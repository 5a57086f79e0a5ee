/*
 * Asset link that finds TrialOutcome assets through the asset manager's TrialOutcomes library.
 */
using ParadoxNotion.Serialization;
using System;
using UnityEngine;

using Fentera;

[Serializable]
public class TrialOutcomeLink : AssetLink<TrialOutcome>
{
	public override Type Type
	{
		get { return typeof(TrialOutcome); }
	}

	public override IAssetQuery<TrialOutcome> AssetLibrary
	{
		get { return AssetManager.Instance.TrialOutcomes; }
	}
}
