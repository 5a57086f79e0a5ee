/*
 * Stores the number of cards in the card pool of the deck builder's trials mode in the bound
 * count. The pool is read from the 3D UI singleton each time the task runs.
 */
using System;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Serializable, Category("Adventure"), Name("Get Trials Unused")]
public class GetTrialsUnusedTask : ActionTask
{
	[SerializeField, HideInInspector]
	public BBParameter<int> m_unusedTrialCount;

	protected override void OnExecute()
	{
		AdventureDeckBuilderModeTrials trialsMode = UI3D.Instance.AdventureDeckBuilder.TrialsMode as AdventureDeckBuilderModeTrials;
		m_unusedTrialCount.value = trialsMode.CardPool.Count;
		EndAction();
	}
}
