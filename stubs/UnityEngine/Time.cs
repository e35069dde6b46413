// Stand-in for Unity's Time (no renderer, no physics simulation): the clock of Engine's player loop.
namespace UnityEngine
{
	public static class Time
	{
		public static float time => (float)Engine.time;
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
	}
}
