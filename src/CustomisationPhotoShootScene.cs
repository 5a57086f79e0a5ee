using Fentera;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// This component has no behaviour; Start is empty.
/// </summary>
public class CustomisationPhotoShootScene : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
}
