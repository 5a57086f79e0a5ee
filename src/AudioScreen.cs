/*
 * A settings screen that adds nothing to SettingsScreen.
 */
using UnityEngine;

public class AudioScreen : SettingsScreen
{

}
