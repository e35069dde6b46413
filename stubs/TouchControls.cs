// Stands in for the TouchControls touch-screen package: the host sets the axes and presses the actions.
using System.Collections.Generic;
using UnityEngine;

namespace TouchControls
{
	public enum EActionEvent { Click }

	public static class MobileInput
	{
		private static readonly Dictionary<string, Vector2> axes = new Dictionary<string, Vector2>();
		private static readonly HashSet<string> clicked = new HashSet<string>();

		static MobileInput()
		{
			Engine.FrameEnded += clicked.Clear;
		}

		public static Vector2 GetAxis(string name)
		{
			Vector2 v;
			return axes.TryGetValue(name, out v) ? v : Vector2.zero;
		}

		public static bool GetAction(string name, EActionEvent actionEvent) { return clicked.Contains(name); }

		public static void SetAxis(string name, Vector2 value) { axes[name] = value; }

		// A tap: GetAction is true until the end of the next frame.
		public static void Press(string actionName) { clicked.Add(actionName); }
	}
}
