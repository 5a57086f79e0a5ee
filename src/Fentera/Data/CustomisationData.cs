using System;

namespace Fentera.Data
{
	/// <summary>
	/// The player's looks kept in the profile. Each option holds the chosen value and whether the
	/// player has set it yet.
	/// </summary>
	[Serializable]
	public class CustomisationData
	{
		public int Gender;
		public bool GenderSet;

		public int Ethnicity;
		public bool EthnicitySet;

		public int Colour;
		public bool ColourSet;

		public int Style;
		public bool StyleSet;

		public int HairColour;
		public bool HairColourSet;

		public int Sigil;
		public bool SigilSet;

		public int Warpaint;
		public bool WarpaintSet;

		public int WarpaintColour;
		public bool WarpaintColourSet;
	}
}
