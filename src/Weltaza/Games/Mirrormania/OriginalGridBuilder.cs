/*
 * Builds a 3 by 3 grid of SpriteCell objects under gridRoot, fits it into a small rectangle left
 * of and below the world origin, and registers each cell with the GridManager on gridRoot. Start
 * fixes the dimensions and calls BuildGrid, which makes the shape, the grid-to-world map and the
 * cells. Start then passes the map to LevelManager for the help pattern. The grid and map live in
 * static fields, so all instances share them and other code can read them once Start has run.
 */
using UnityEngine;
using Gamelogic.GridEditor;
using Gamelogic.Grids2;
using Gamelogic.Extensions;
using System.Collections.Generic;

namespace Weltaza.Games.Mirrormania
{
	/// <summary>
	/// Builds a grid and initializes all its properties.
	/// </summary>
	public class OriginalGridBuilder : GLMonoBehaviour
	{
	    #region Inspector Fields

	    [Tooltip("The prefab to use for cells.")]
	    public SpriteCell cellPrefab;

	    [Tooltip("All our cells will use this as root to keep the scene neat.")]
	    public GameObject gridRoot;

        [Tooltip("The dimensions for the grid to use.")]
	    public InspectableGridPoint2 gridDimensions;

	    [Tooltip("How the grid should be horizontal aligned on screen")]
	    public HorizontalAlignment horizontalAlignment;

	    [Tooltip("How the grid should be vertical aligned on screen")]
	    public VerticalAlignment verticalAlignment;

	    [Tooltip("How the grid should be horizontal aligned depending on the pivot of the cell used")]
	    public HorizontalAlignment horizontalAnchorPivot;

	    [Tooltip("How the grid should be vertical aligned depending on the pivot of the cell used")]
	    public VerticalAlignment verticalAnchorPivot;

	    [Tooltip("Used to color the cells.")]
	    public ColorFunction colorFunction;

	    [Tooltip("The colors to use to color the cells.")]
	    public List<Color> colors;                                                      

        #endregion

	    #region Private Attributes

        /// <summary>
        /// These are static, so the latest BuildGrid sets them for every instance; the Grid and
        /// GridMap properties return them.
        /// </summary>
        public static GridMap<GridPoint2> originalMap;
        public static Grid2<SpriteCell> originalGrid;

        GridManager gridManager;

        public Camera uiCamera;

	    #endregion

        PatternData patternData;

        // Line
        public Texture lineTexture;

	    #region Public Properties

	    /// <summary>
	    /// The view height is twice the main camera's orthographic size, and the width follows the
	    /// screen aspect. For example, size 5 on a 1920 by 1080 screen gives a 17.78 by 10 view and
	    /// a rect at (-2.54, -2.22) of 2.96 by 1.67. Each read also logs.
	    /// </summary>
	    public static Rect ScreenRect
	    {
	        get
	        {
	            var worldScreenHeight = Camera.main.orthographicSize * 2;
	            var worldScreenWidth = Screen.width * worldScreenHeight / Screen.height;
                
                Debug.Log("Height : " + worldScreenHeight);
	            Debug.Log("width : " + worldScreenWidth);

	            return new Rect(

                    -worldScreenWidth/7
                    , -worldScreenHeight /4.5f
                    , worldScreenWidth/6
                    , worldScreenHeight/6); // Bottom layout
	        }
	    }

        public IGrid<GridPoint2, SpriteCell> Grid
	    {
            //This shouldn't be here.
	        get { return originalGrid; }
	    }

	    public GridMap<GridPoint2> GridMap
	    {
            //This shouldn't be here.
	        get { return originalMap; }
	    }

	    #endregion

	    #region Overrides

        private void Awake()
        {
        }

	    public void Start()
	    {
            // Set Grid
            gridDimensions = new InspectableGridPoint2();

	        gridDimensions.x = 3;
	        gridDimensions.y = 3;


            BuildGrid();

	        LevelManager.GenerateHelpPattern2(originalMap, lineTexture);
	    }

	    #endregion

	    #region Other methods

	    void BuildGrid()
	    {
	        // The GridManager is fetched first because InitCell, which InitTileGrid is given,
	        // writes into it; gridRoot must carry one.
	        gridManager = gridRoot.GetComponent<GridManager>();
	        originalGrid = CreateGrid();
	        originalMap = CreateMap(originalGrid);

            GridBuilderUtils.InitTileGrid(originalGrid, originalMap, cellPrefab, gridRoot, InitCell);
	    }

	    Grid2<SpriteCell> CreateGrid()
	    {
	        GridPoint2 dims = gridDimensions.GetGridPoint();

	        IImplicitShape<GridPoint2> implicitShape = ImplicitShape.Parallelogram(dims);

	        IExplicitShape<GridPoint2> grid = implicitShape.ToExplicit(new GridRect(GridPoint2.Zero, dims));
           
            // Shifts the rows down by dims.Y - 1, so with 3 rows y runs from -2 to 0 instead of 0
            // to 2.
            grid = ExplicitShape.Translate(grid, new GridPoint2(0, -(dims.Y - 1))); // change the x and Y parallelogram

	        return new Grid2<SpriteCell>(grid);
	    }

	    GridMap<GridPoint2> CreateMap(IExplicitShape<GridPoint2> grid)
	    {
            // The sprite's pixel size times 0.004 across and 0.0035 down gives the world cell
            // size; a 100 by 100 sprite becomes 0.4 by 0.35.
            var cellSize = cellPrefab.Sprite.rect.size;

            cellSize.Scale(new Vector2(.004f /* Cell scale */, .0035f));

	        Vector3 scale = cellSize.To3DXY();

	        var transformation = Map.Linear(Matrixf33.Scale(scale));

	        var toPoint = Map.RectRound();

            // Scales grid points into world space and aligns the whole grid inside ScreenRect.
            // RectRound is the rounding used when mapping back from world to grid.
            var mapTransform = Map.AlignGridInRect(transformation, grid, p => scale, new Bounds(ScreenRect.center, ScreenRect.size),  horizontalAlignment, verticalAlignment);

	        var anchoredTransform = Map.AnchorPivotInRect(mapTransform, grid, p => scale, horizontalAnchorPivot, verticalAnchorPivot);

	        return new GridMap<GridPoint2>(anchoredTransform, toPoint);
		
        }

	    void InitCell(GridPoint2 point, SpriteCell cell)
	    {
	        // The colour function's result indexes colors, so the list needs an entry for every
	        // value it can return.
	        cell.Color = colors[point.GetColor(colorFunction)];
	        cell.gameObject.transform.ScaleByXY(.2f);
	        // The cast throws if the prefab's SpriteCell is not a CustomCell.
	        gridManager.grid[point] = (CustomCell)cell;
	    }

	    #endregion
	}

}
