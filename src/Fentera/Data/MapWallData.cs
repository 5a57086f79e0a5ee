using System;

namespace Fentera.Data
{
	/// <summary>
	/// Saved state of one wall place between two map slots: whether a wall stands there, whether
	/// it is shown, and the id of its wall model (empty for the challenge's default wall).
	/// </summary>
	[Serializable]
	public class MapWallData
	{
		public bool HasWall;

		public bool Visible;

		public string WallModel;

		public MapWallData()
		{
		}

		public MapWallData(MapWallData a_data)
		{
			HasWall = a_data.HasWall;
			Visible = a_data.Visible;
			WallModel = a_data.WallModel;
		}
	}
}
