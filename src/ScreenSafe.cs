/*
 * Shows a title-safe overlay on demand. Update sets the flag and OnGUI draws it. The component
 * also runs in edit mode, and Update only changes m_show while playing, so outside play the
 * inspector value decides.
 */
using UnityEngine;
using InControl;

[ExecuteInEditMode]
public class ScreenSafe : MonoBehaviour
{
    [SerializeField]
    Texture2D m_texture;
    [SerializeField]
    bool m_show = false;

    void Start()
    {

    }

    void Update()
    {
        // In play the flag is cleared every frame, so the overlay shows only while keypad plus or
        // the active device's right stick button is held.
        if (Application.isPlaying)
        {
            m_show = false;

            if (Input.GetKey(KeyCode.KeypadPlus)|| InputManager.ActiveDevice.RightStickButton)
            {
                m_show = true;
            }
        }
    }

    void OnGUI()
    {
        if (m_show)
        {
            float titleSafeArea = 0.9f;
            GUILayout.Label(titleSafeArea.ToString());


            // Half of the unused fraction goes on each side. That is 0.05, so on 1920x1080 the
            // margins are 96 and 54 and the area is 1728x972.
            float margin = (1.0f - titleSafeArea) / 2.0f;
            float hMargin = Screen.height * margin;
            float wMargin = Screen.width * margin;
            float width = Screen.width - wMargin * 2;
            float height = Screen.height - hMargin * 2;

            Rect rc = new Rect(wMargin, hMargin, width, height);
            Rect rc2 = new Rect(wMargin, hMargin, 200, 200);
            GUI.Label(rc2, "Title Safe Area");

            GUI.DrawTexture(rc, m_texture, ScaleMode.StretchToFill, true);
        }
    }

}
