// Plain stand-in of the on-screen joystick package: the axes are the ones the host's input holds.
using System.Collections.Generic;
using UnityEngine;

namespace CnControls
{
	public static class CnInputManager
	{
		public static float GetAxis(string name) => Host.axes.GetValueOrDefault(name);
	}

	public class SimpleJoystick : MonoBehaviour { }
}
