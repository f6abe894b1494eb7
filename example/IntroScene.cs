/*
 * Builds scene 0: camera and canvas roots are made inactive, the IntroScreen on the canvas gets
 * colours, fade and stay times and the level to load, and blank art fills its other view fields.
 */
using UnityEngine;

namespace Example
{
    /// <summary>Scene 0: a camera and a canvas with the IntroScreen splash, which loads scene 1.</summary>
    public static class IntroScene
    {
        public static void Build()
        {
            GameObject camera = Parts.Root("IntroCamera", typeof(Camera), typeof(AudioListener));
            GameObject canvas = Parts.Root("IntroCanvas", typeof(RectTransform));

            IntroScreen intro = canvas.AddComponent<IntroScreen>();
            intro.canvas = canvas;
            intro._camera = camera;
            intro.mmBg = new Color(0.08f, 0.08f, 0.1f, 1f);
            intro.gameBg = new Color(0.85f, 0.5f, 0.2f, 1f);
            intro.fadeInTime = 0.5f;
            intro.stayTime = 3f;
            intro.fadeOutTime = 1f;
            intro.level = "1";
            intro.bgImg = Parts.Ui<UnityEngine.UI.Image>(canvas.transform, "bgImg");
            Parts.Fill(intro);
            intro.logoSfx.clip = Parts.Clip("logo");

            // Activated last so IntroScreen wakes with every field already set.
            camera.SetActive(true);
            canvas.SetActive(true);
        }
    }
}
