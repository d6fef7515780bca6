/*
 * Supplies a global static Debug class whose logging, Break, DrawLine and DrawRay methods have
 * empty bodies, so calls to them compile but do nothing. Only isDebugBuild does work: it forwards
 * to UnityEngine.Debug, naming it in full because a bare Debug there would mean this class.
 */
using System;
using UnityEngine;

/// <summary>
/// Code that names Debug without a namespace resolves to this class rather than UnityEngine.Debug,
/// as the sound controller's error logs do.
/// </summary>
public static class Debug
{
	static public void Break () { }

	static public void Log (object message) { }

	static public void Log (object message, UnityEngine.Object context) { }

	static public void LogError (object message) { }

	static public void LogError (object message, UnityEngine.Object context) { }

	static public void LogWarning (object message) { }

	static public void LogWarning (object message, UnityEngine.Object context) { }

	static public void LogException (object message) { }

	static public void LogException (object message, UnityEngine.Object context) { }

	/// <summary>
	/// Whether we're running in the debug mode.
	/// </summary>

	static public bool isDebugBuild { get { return UnityEngine.Debug.isDebugBuild; } }

	/// <summary>
	/// The draw overloads take the same parameters as UnityEngine.Debug's, so callers compile
	/// unchanged while nothing is drawn.
	/// </summary>
	static public void DrawLine (Vector3 start, Vector3 end) { }

	static public void DrawLine (Vector3 start, Vector3 end, Color color) { }

	static public void DrawLine (Vector3 start, Vector3 end, Color color, float duration) { }

	static public void DrawLine (Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }

	static public void DrawRay (Vector3 start, Vector3 dir) { }

	static public void DrawRay (Vector3 start, Vector3 dir, Color color) { }

	static public void DrawRay (Vector3 start, Vector3 dir, Color color, float duration) { }

	static public void DrawRay (Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
}
