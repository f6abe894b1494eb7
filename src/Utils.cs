using System;
using System.Collections;
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// Runs the action after that many seconds of game time.
    /// </summary>
    public static void CallDelayCoroutine(Action action, float seconds)
    {
        DefaultPUpdate.Runner.StartCoroutine(DelayCoroutine(action, seconds));
    }

    private static IEnumerator DelayCoroutine(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
