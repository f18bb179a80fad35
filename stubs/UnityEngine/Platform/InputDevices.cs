// Stand-in for Unity's UnityEngine.Gyroscope and Input.gyro: a device lying still (engine not available here).
namespace UnityEngine
{
	/// <summary>Plain state: gravity points down the screen and nothing rotates, unless the host sets other readings.</summary>
	public sealed class Gyroscope
	{
		internal Gyroscope() {}

		public bool enabled { get; set; }
		public float updateInterval { get; set; } = 0.1f;
		public Vector3 gravity { get; internal set; } = new Vector3(0f, -1f, 0f);
		public Vector3 rotationRate { get; internal set; } = Vector3.zero;
	}

	public static partial class Input
	{
		static readonly Gyroscope s_Gyro = new Gyroscope();

		public static Gyroscope gyro { get { return s_Gyro; } }
	}
}
