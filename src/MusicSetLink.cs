/*
 * Binds an asset link to MusicSet and looks sets up in AssetManager's MusicSets library.
 */
using System;

[Serializable]
public class MusicSetLink : AssetLink<MusicSet>
{
	override public Type Type { get { return typeof(MusicSet); } }
    public override IAssetQuery<MusicSet> AssetLibrary { get { return AssetManager.Instance.MusicSets; } }
}
