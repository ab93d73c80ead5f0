/*
 * Shows the five latest Unity log messages, each prefixed with Time.time, in a 140-pixel strip at
 * the bottom of the screen, listening to Application.logMessageReceived while enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class Logger : MonoBehaviour
{
    /// <summary>
    /// Static, so every Logger instance shares one queue; the 6 is only the starting capacity.
    /// </summary>
    static Queue<string> queue = new Queue<string>(6);

    void OnEnable() {
        Application.logMessageReceived += HandleLog;
    }

    void OnDisable() {
        Application.logMessageReceived -= HandleLog;
    }

    void OnGUI() {
        GUILayout.BeginArea(new Rect(0, Screen.height - 140, Screen.width, 140));

        foreach (string item in queue) {
            GUILayout.Label(item);
        }

        GUILayout.EndArea();
    }

    private void HandleLog(string message, string stackTrace, LogType type) {
        queue.Enqueue(Time.time.ToString() + " - " + message);
        // Enqueuing first and then trimming keeps at most five entries.
        if (queue.Count > 5)
        {
            queue.Dequeue();
        }
    }
}
