using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// Maps positions from the game camera to the UI camera. The engine stand-in has no cameras:
	/// both share one space, so a position maps to itself.
	/// </summary>
	public class CameraRenderer : MonoBehaviour
	{
		public static CameraRenderer instance;

		void Awake()
		{
			instance = this;
		}

		public Vector3 GetCorrespondedPositionInUICamera(Vector3 pWorldPos)
		{
			return pWorldPos;
		}
	}
}
