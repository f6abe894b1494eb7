/*
 * Draws the frame time, the frame rate and the static DebugText at the top left of the screen.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;
	public static string DebugText;
	public float Size = 0.04f;

    void Update()
    {
        // Exponential moving average: each frame moves 10% of the way toward the newest frame
        // time, so steady 0.02 s frames read "20.0 ms (50 fps)".
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        // The font size scales with screen height; with Size 0.04, a 1080-pixel screen gives 43.
        style.fontSize = (int)(h * Size);
        style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUI.Label(rect, text + "\n" + DebugText, style);
    }
}
