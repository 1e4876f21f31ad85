using System.Collections.Generic;
using Gamelogic.Grids2;
using UnityEngine;
using UnityEngine.Events;

namespace Weltaza.Games.Mirrormania
{
	/// <summary>
	/// Sits on a grid root: holds that root's cells by grid point, filled by the grid builder whose
	/// gridRoot it is, and the event raised when the player hits one of them.
	/// </summary>
	public class GridManager : MonoBehaviour
	{
		public Dictionary<GridPoint2, CustomCell> grid = new Dictionary<GridPoint2, CustomCell>();
		public UnityEvent<Vector3> gridCellHitEvent = new UnityEvent<Vector3>();
	}
}
