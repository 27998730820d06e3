// Stand-in for Cinemachine: a free-look camera; the one of highest priority is the one shown.
using UnityEngine;

namespace Cinemachine
{
	/// <summary>
	/// This only holds Priority; unlike Cinemachine, nothing here picks the live camera.
	/// </summary>
	public class CinemachineFreeLook : MonoBehaviour
	{
		public int Priority = 10;
	}
}
