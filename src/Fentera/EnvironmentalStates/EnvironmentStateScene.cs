using System;
using System.IO;

namespace Fentera.EnvironmentalStates
{
	/// <summary>
	/// A look of a level kept in a scene of its own, loaded additively from its bundle.
	/// </summary>
	[Serializable]
	public class EnvironmentStateScene
	{
		public string Name;
		public EnvironmentStateType Type;
		public EnvironmentStateCaravanType CaravanType;

		/// <summary>
		/// The scene's asset bundle reference.
		/// </summary>
		[AssetBundleLink(typeof(UnityEngine.Object), "scene", true)]
		public string AdditiveScene;

		/// <summary>
		/// The name of the scene once loaded: its file name without the extension.
		/// </summary>
		public string SceneName
		{
			get
			{
				string assetName = AssetBundleManager.RefToAsset(AdditiveScene);
				return assetName == null ? null : Path.GetFileNameWithoutExtension(assetName);
			}
		}
	}
}
