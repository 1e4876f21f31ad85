using UnityEngine;
using Gamelogic.GridEditor;
using Gamelogic.Grids2;
using Gamelogic.Extensions;
using System.Collections.Generic;

namespace Weltaza.Games.Mirrormania
{
	/// <summary>
	/// Builds the upper grid, the twin of OriginalGridBuilder's, draws the line of the level or of
	/// the Help page on it and marks each cell's neighbours along that line.
	/// </summary>
	public class MirroredGridBuilder : GLMonoBehaviour
	{
		#region Inspector Fields

		public SpriteCell cellPrefab;
		public GameObject gridRoot;
		public InspectableGridPoint2 gridDimensions;
		public HorizontalAlignment horizontalAlignment;
		public VerticalAlignment verticalAlignment;
		public HorizontalAlignment horizontalAnchorPivot;
		public VerticalAlignment verticalAnchorPivot;
		public ColorFunction colorFunction;
		public List<Color> colors;

		public PatternData easyPatternData;
		public PatternData mediumPatternData;
		public PatternData hardPatternData;

		public Texture lineTexture;

		#endregion

		public static GridMap<GridPoint2> mirroredMap;
		public static Grid2<SpriteCell> mirroredGrid;

		GridManager gridManager;

		// Numbered as the Movement enums, so the index of a step is its direction.
		static readonly GridPoint2[] directions = { RectPoint.East, RectPoint.NorthEast, RectPoint.North, RectPoint.NorthWest,
			RectPoint.West, RectPoint.SouthWest, RectPoint.South, RectPoint.SouthEast };

		/// <summary>
		/// The mirror image of OriginalGridBuilder.ScreenRect across y = 0, so that cell (x, y) faces
		/// cell (x, -y).
		/// </summary>
		public static Rect ScreenRect
		{
			get
			{
				Rect original = OriginalGridBuilder.ScreenRect;
				return new Rect(original.x, -original.y - original.height, original.width, original.height);
			}
		}

		public IGrid<GridPoint2, SpriteCell> Grid
		{
			get { return mirroredGrid; }
		}

		public GridMap<GridPoint2> GridMap
		{
			get { return mirroredMap; }
		}

		public void Start()
		{
			gridDimensions = new InspectableGridPoint2();
			gridDimensions.x = 3;
			gridDimensions.y = 3;

			BuildGrid();

			if (ApplicationModel.isLaunchingHelp)
				LevelManager.GenerateHelpPattern(mirroredMap, lineTexture);
			else
				LevelManager.GenerateLevelPattern(mirroredMap, easyPatternData, mediumPatternData, hardPatternData, lineTexture);

			MarkLine();
		}

		void BuildGrid()
		{
			gridManager = gridRoot.GetComponent<GridManager>();
			mirroredGrid = CreateGrid();
			mirroredMap = CreateMap(mirroredGrid);

			GridBuilderUtils.InitTileGrid(mirroredGrid, mirroredMap, cellPrefab, gridRoot, InitCell);
		}

		Grid2<SpriteCell> CreateGrid()
		{
			GridPoint2 dims = gridDimensions.GetGridPoint();

			IImplicitShape<GridPoint2> implicitShape = ImplicitShape.Parallelogram(dims);

			return new Grid2<SpriteCell>(implicitShape.ToExplicit(new GridRect(GridPoint2.Zero, dims)));
		}

		GridMap<GridPoint2> CreateMap(IExplicitShape<GridPoint2> grid)
		{
			var cellSize = cellPrefab.Sprite.rect.size;

			cellSize.Scale(new Vector2(.004f /* Cell scale */, .0035f));

			Vector3 scale = cellSize.To3DXY();

			var transformation = Map.Linear(Matrixf33.Scale(scale));

			var mapTransform = Map.AlignGridInRect(transformation, grid, p => scale, new Bounds(ScreenRect.center, ScreenRect.size), horizontalAlignment, verticalAlignment);

			var anchoredTransform = Map.AnchorPivotInRect(mapTransform, grid, p => scale, horizontalAnchorPivot, verticalAnchorPivot);

			return new GridMap<GridPoint2>(anchoredTransform, Map.RectRound());
		}

		void InitCell(GridPoint2 point, SpriteCell cell)
		{
			cell.Color = colors[point.GetColor(colorFunction)];
			cell.gameObject.transform.ScaleByXY(.2f);
			gridManager.grid[point] = (CustomCell)cell;
		}

		/// <summary>
		/// Walks LevelManager.linePoints2D one cell at a time, so that a jump of two cells (Help pages 1
		/// and 2) marks the cell between as well. Each cell gets the direction toward the next, and the
		/// next the opposite one. In a level, one point other than the first and last becomes a time
		/// bonus.
		/// </summary>
		void MarkLine()
		{
			List<GridPoint2> points = LevelManager.linePoints2D;

			for (int i = 1; i < points.Count; i++)
			{
				GridPoint2 step = new GridPoint2(System.Math.Sign(points[i].X - points[i - 1].X), System.Math.Sign(points[i].Y - points[i - 1].Y));
				int direction = System.Array.IndexOf(directions, step);

				for (GridPoint2 cell = points[i - 1]; cell != points[i]; cell += step)
				{
					gridManager.grid[cell].AddNeighbour(direction);
					gridManager.grid[cell + step].AddNeighbour((direction + 4) % 8);
				}
			}

			if (!ApplicationModel.isLaunchingHelp)
				gridManager.grid[points[Random.Range(1, points.Count - 1)]].MakeCollectableCell();
		}
	}
}
