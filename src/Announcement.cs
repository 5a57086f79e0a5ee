using UnityEngine;
using NodeCanvas.Framework;

/// <summary>
/// Class that contains all information needed to add a new announcement
/// The reader is to be added to type lookup, the label that has to be present on type lookup, the ID of the announcement and whether it should be highlight 
/// or not.
/// </summary>
public class Announcement
{
	#region SERIALIZABLE CLASSES
	[System.Serializable]
	public class IconData
	{
		public static readonly string defaultIcon = "icon_info_small";
		
		#region VARIABLES
		/// <summary>
		/// Every IconData starts with the default icon; the string constructor overwrites it
		/// afterwards.
		/// </summary>
		public BBParameter<string> SpriteName = new BBParameter<string>(defaultIcon);
		#endregion

		public IconData()
		{
		}

		public IconData(string a_iconName)
		{
			SpriteName.value = a_iconName;
		}
	}
	#endregion

	/// <summary>
	/// Constructors that take no colour scheme key fall back to this key.
	/// </summary>
	public static readonly string DefaultColourSchemeKey = "#ANN";
	
	#region VARIABLES
	public IStringLibraryReader Reader;
	public StringLibrary Library;
	public string ColourSchemeKey;
	public IconData Icon;
	public object[] Params;
	#endregion

	#region INITIALIZE

	/// <summary>
	/// Overloads without icon data create a fresh IconData, so such announcements never share one.
	/// With no extra arguments, Params is an empty array.
	/// </summary>
	public Announcement(IStringLibraryReader a_reader, StringLibrary a_lib, params object[] a_params)
	{
		Reader = a_reader;
		Library = a_lib;
		ColourSchemeKey = DefaultColourSchemeKey;
		Icon = new IconData();
		Params = a_params;
	}

	public Announcement(IStringLibraryReader a_reader, StringLibrary a_lib, string a_colourSchemeKey, params object[] a_params)
	{
		Reader = a_reader;
		Library = a_lib;
		ColourSchemeKey = a_colourSchemeKey;
		Icon = new IconData();
		Params = a_params;
	}

	public Announcement(IStringLibraryReader a_reader, StringLibrary a_lib, IconData a_iconData, params object[] a_params)
	{
		Reader = a_reader;
		Library = a_lib;
		ColourSchemeKey = DefaultColourSchemeKey;
		Icon = a_iconData;
		Params = a_params;
	}

	public Announcement(IStringLibraryReader a_reader, StringLibrary a_lib, IconData a_iconData, string a_colourSchemeKey, params object[] a_params)
	{
		Reader = a_reader;
		Library = a_lib;
		ColourSchemeKey = a_colourSchemeKey;
		Icon = a_iconData;
		Params = a_params;
	}
	#endregion

	/// <summary>
	/// Null when there is no encounter or no current encounter tree; AnnouncementsCollection.Pass
	/// skips a null target.
	/// </summary>
	public static AnnouncementsCollection DefaultAnnouncementsCollection
	{
		get
		{
			var encounter = Encounter.Instance;
			if (encounter != null)
			{
				EncounterTree encounterTree = encounter.CurrentEncounterTree;
				if (encounterTree != null)
				{
					return encounterTree.Announcements;
				}
			}
			
			return null;
		}
	}
}
