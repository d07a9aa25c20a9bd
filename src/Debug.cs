/*
 * Offers logging methods with the same call shapes as Unity's logger, but every body is empty, so
 * calls that reach here do nothing.
 */
using System;

public static class Debug {
  public static void Log (object message) { }
  public static void Log (object message, UnityEngine.Object context) { }
  public static void LogError (object message) { }
  public static void LogError (object message, UnityEngine.Object context) { }
  public static void LogWarning (object message) { }
  public static void LogWarning (object message, UnityEngine.Object context) { }
}
