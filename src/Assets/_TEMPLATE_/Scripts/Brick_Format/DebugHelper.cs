/*
 * Passes a warning message straight to Unity's console logger.
 */
using UnityEngine;

public static class DebugHelper {

    public static void LogWarning(string message) {
        Debug.LogWarning(message);
    }
}
