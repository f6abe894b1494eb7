using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls a text too long for its box from left to right, once; Reset starts it over.
/// </summary>
public class TextScroller
{
    private ScrollRect scrollRect;

    /// <summary>
    /// True once the text has reached its end.
    /// </summary>
    public bool End { get; private set; }

    public void Initialize(ScrollRect scrollRect)
    {
        this.scrollRect = scrollRect;
        Reset();
    }

    public void Update(float dt)
    {
        if (scrollRect == null || End)
        {
            return;
        }

        float pos = scrollRect.horizontalNormalizedPosition + dt / GameParams.missionTextScrollTime;
        if (pos >= 1.0f)
        {
            pos = 1.0f;
            End = true;
        }
        scrollRect.horizontalNormalizedPosition = pos;
    }

    public void Reset()
    {
        End = false;
        if (scrollRect != null)
        {
            scrollRect.horizontalNormalizedPosition = 0.0f;
        }
    }
}
