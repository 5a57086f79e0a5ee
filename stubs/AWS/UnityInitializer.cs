// Stand-in for Amazon.UnityInitializer (AWS SDK for .NET, Unity flavour): attached to a GameObject
// before any async call; it runs the SDK's queued work and callbacks on the main thread in its Update,
// one frame after the call, as the SDK does. An async call made before it is attached throws.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Amazon
{
	public class UnityInitializer : MonoBehaviour
	{
		private static UnityInitializer s_instance;

		private readonly Queue<Action> m_mainThreadWork = new Queue<Action>();

		public static void AttachToGameObject(GameObject gameObject)
		{
			if (s_instance == null)
			{
				s_instance = gameObject.AddComponent<UnityInitializer>();
			}
		}

		internal static void RunOnMainThread(Action a_work)
		{
			if (s_instance == null)
			{
				throw new InvalidOperationException("UnityInitializer.AttachToGameObject must be called before the AWS SDK makes async calls.");
			}
			s_instance.m_mainThreadWork.Enqueue(a_work);
		}

		private void Update()
		{
			// Work queued while this runs waits for the next frame.
			int count = m_mainThreadWork.Count;
			for (int i = 0; i < count; i++)
			{
				m_mainThreadWork.Dequeue().Invoke();
			}
		}

		private void OnDestroy()
		{
			if (s_instance == this)
			{
				s_instance = null;
			}
		}
	}
}
