using Gamelogic.Grids2;
using UnityEngine;

namespace Weltaza.Games.Mirrormania
{
	/// <summary>
	/// A grid cell. It knows the directions in which the traced line goes on from it, numbered as
	/// the Movement enums (0 East, 1 NorthEast ... 7 SouthEast), whether the player has visited it,
	/// and whether it is a time bonus, which shows a colour of its own.
	/// </summary>
	public class CustomCell : SpriteCell
	{
		public bool VisitedCell;
		public bool CollectableCell;
		public Color collectableColor = Color.yellow;

		// One bit per direction.
		private int neighbours;
		private Color cellColor;

		public bool isNeighbour(int direction)
		{
			return (neighbours & (1 << direction)) != 0;
		}

		public void AddNeighbour(int direction)
		{
			neighbours |= 1 << direction;
		}

		public void MakeCollectableCell()
		{
			CollectableCell = true;
			cellColor = Color;
			Color = collectableColor;
		}

		public void ResetCollectableCell()
		{
			Color = cellColor;
		}
	}
}
