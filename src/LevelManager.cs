/*
 * Builds the path a player traces on a grid. It chooses a sequence of grid cells, converts each
 * one to a world position through the map, and draws the result as a Vectrosity line. All state is
 * static and shared: each generator replaces linePoints2D and its world-point list, sets start and
 * end, creates a new line, draws it, and then configures the shared line canvas.
 * GenerateLevelPattern picks a difficulty from the previous game's results and reads its cells
 * from pattern data. The two help generators lay out fixed tutorial paths chosen by helpPatNo, and
 * the second uses the cells of the first with y negated.
 */
using Gamelogic.Extensions;
using Gamelogic.Grids2;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;



public static class LevelManager{
	/// <summary>
	/// Grid cells of the current path in drawing order. Each generator replaces this list, so it
	/// holds the cells of whichever generator ran last.
	/// </summary>
	public static List<GridPoint2> linePoints2D;
	/// <summary>
	/// World positions matching linePoints2D index for index, filled by the level and first help
	/// generator; it is the point list of mirroredLine.
	/// </summary>
	public static List<Vector3> linePoints2;
	/// <summary>
	/// World positions of the second help path; it is the point list of originalLine.
	/// </summary>
	public static List<Vector3> linePoints2Original;
	/// <summary>
	/// Selects the tutorial path from 1 to 5. Any other value falls to the default case and leaves
	/// the help line without points.
	/// </summary>
	public static int helpPatNo = 1;
	
	/// <summary>
	/// Overwritten by every generator before a line is built.
	/// </summary>
	private static float lineWidth = 100;

	public static VectorLine mirroredLine;
	public static VectorLine originalLine;
	
	private static Vector3 cellPos;


	public static int nop1; //number of points in line-1

	/// <summary>
	/// The cell (-1,-1) marks start and end as unset until a generator assigns them.
	/// </summary>
	public static GridPoint2 start;
	public static GridPoint2 end;
	/// <summary>
	/// The last cell added, read after the pattern loop to set end.
	/// </summary>
	private static GridPoint2 current;
	
	public static void GenerateLevelPattern (GridMap<GridPoint2> map, PatternData easyPatternData, PatternData mediumPatternData, PatternData hardPatternData, Texture lineTexture)
	{
		
		linePoints2D = new List <GridPoint2>();
		linePoints2 = new List<Vector3>();

		// The width is a fraction of the screen width in pixels. For example, a 1080-pixel screen
		// with a factor of 0.1 gives 108, which the cap below lowers to 105.
		if (PlatformChecker.IsAndroid()) {
			lineWidth = DisplayMetricsAndroid.WidthPixels*ApplicationModel.pathWidthFactor;
		} else {
			lineWidth = Screen.width * ApplicationModel.pathWidthFactor;
		}
		Util.PrintAll ();
		// Only this generator caps the width, so help lines can be wider.
		if (lineWidth > 105) {
			lineWidth = 105;
		}
		Debug.Log("Display Line Width ::"+lineWidth);
		// The line is built on the still-empty list, and the points appended to linePoints2 below
		// are what Draw3D renders.
		mirroredLine = new VectorLine ("MirroredLine", linePoints2, lineTexture, lineWidth, LineType.Continuous, Joins.Weld);
		mirroredLine.collider = true;
		
		
		
		cellPos = new Vector3 ();
		
		// Resetting to the sentinel lets the loop recognise its first point.
		start = end = new GridPoint2 (-1, -1);

		Debug.Log (  "lastGameLeftTime ::"+ ApplicationModel.lastGameLeftTime);
		 
		// Derives the next toughness from the last level's toughness and lastGameLeftTime; the
		// harder the last level, the lower the time needed to step up. For example, Medium with 3
		// gives Hard (2), Easy with 3 gives Medium (1), and Hard with 0 gives Easy (0). An unknown
		// previous toughness leaves 0.
		int toughNess = 0;

		switch (ApplicationModel.lastLevelToughNess) {
		case 0: // Easy
			if(ApplicationModel.lastGameLeftTime >= 5 ){
				toughNess = 2;
			}else if( ApplicationModel.lastGameLeftTime >= 2){
				toughNess = 1;
			}else{
				toughNess =0;
			}break;

		case 1: // Medium
			if(ApplicationModel.lastGameLeftTime >= 3 ){
				toughNess = 2;
			}else if( ApplicationModel.lastGameLeftTime >= 2){
				toughNess = 1;
			}else{
				toughNess =0;
			}break;
		
		case 2: // Hard
			if(ApplicationModel.lastGameLeftTime >= 2 ){
				toughNess = 2;
			}else if( ApplicationModel.lastGameLeftTime >= 1){
				toughNess = 1;
			}else{
				toughNess =0;
			}break;
		}


		// Because the result is stored and the time is zeroed, the next call drops to Easy if
		// nothing updates lastGameLeftTime in between.
		ApplicationModel.lastLevelToughNess = toughNess;
		ApplicationModel.lastGameLeftTime = 0;

		int randomPattern = 0;
		// This default is always overwritten, since toughNess can only be 0, 1 or 2 here.
		PatternData patternData = easyPatternData;
		switch (toughNess) {
			case 0: 
				// Requires a scene object named GamePatternObject that carries a
				// GamePatternManager, or Find returns null and this call throws. The returned
				// number indexes allInfo of the matching pattern data.
				randomPattern = GameObject.Find("GamePatternObject").GetComponent<GamePatternManager>().PickEasyLevel();
				patternData = easyPatternData;
				Debug.Log("Playing Easy Pattern No"+randomPattern);
				break;
			case 1:
				randomPattern = GameObject.Find("GamePatternObject").GetComponent<GamePatternManager>().PickMediumLevel();
				patternData = mediumPatternData;
				Debug.Log("Playing Medium Pattern No"+randomPattern);
				break;
			case 2:
				randomPattern = GameObject.Find("GamePatternObject").GetComponent<GamePatternManager>().PickHardLevel();
				patternData = hardPatternData;
				Debug.Log("Playing Hard Pattern No"+randomPattern);
				break;
		}


		// Only the first howManyPoints entries of patternInfo are read.
		nop1 = patternData.allInfo [randomPattern].howManyPoints;

		string pointsLog = nop1 + " ";

		for (int j = 0; j < nop1; j++) {
			point pt = patternData.allInfo [randomPattern].patternInfo [j];
			pointsLog = pointsLog + " " + pt.x + " " + pt.y;
			current = new GridPoint2 (pt.x, pt.y);
			// True only for the first point, because start was reset above.
			if (start.Equals (new GridPoint2 (-1, -1))) {
				start = current;
			}
			linePoints2D.Add (current);
			// Each world position is added at the same index as its grid cell.
			cellPos = map.GridToWorld (new GridPoint2 (pt.x, pt.y));
			linePoints2.Add (cellPos);
		}
		Debug.Log (pointsLog);
		
		// end is still the sentinel at this point, so it always takes the last cell read.
		if (end.Equals (new GridPoint2 (-1,-1))) {
			end = current;
		} 
		// Drawing comes first; the canvas camera, plane distance and sort order are then set the
		// same way in every generator.
		mirroredLine.Draw3D ();
		VectorLine.SetCanvasCamera (Camera.main);
		VectorLine.canvas.planeDistance = 10f;
		VectorLine.canvas.sortingOrder = 0;
	}
	
	
	private static void init()
	{
		linePoints2D = new List <GridPoint2>();
		linePoints2 = new List<Vector3>();
		if (PlatformChecker.IsAndroid()) {
			lineWidth = DisplayMetricsAndroid.WidthPixels*ApplicationModel.pathWidthFactor;
		} else {
			lineWidth = Screen.width * ApplicationModel.pathWidthFactor;
		}
		mirroredLine = new VectorLine ("MirroredLine", linePoints2, lineWidth, LineType.Continuous, Joins.Weld);
		
		cellPos = new Vector3 ();
		
		VectorLine.SetCanvasCamera (Camera.main);
		VectorLine.canvas.planeDistance = 10f;
		VectorLine.canvas.sortingOrder = 0;
		RectTransform canvasRectTrans = VectorLine.canvas.GetComponent<RectTransform> ();
		canvasRectTrans.Reset ();
		canvasRectTrans.pivot = Vector2.zero;

		start = end = new GridPoint2 (-1, -1);
		
	}
	
	/// <summary>
	/// Lays out a fixed tutorial path for helpPatNo in mirroredLine. While the demo runs, cases 1
	/// to 4 swap the endpoints, so the last cell becomes start and the first becomes end, and the
	/// line gets no collider.
	/// </summary>
	public static void GenerateHelpPattern (GridMap<GridPoint2> map, Texture lineTexture)
	{
		
		linePoints2D = new List <GridPoint2>();
		linePoints2 = new List<Vector3>();
		if (PlatformChecker.IsAndroid()) {
			lineWidth = DisplayMetricsAndroid.WidthPixels*ApplicationModel.pathWidthFactor;
		} else {
			lineWidth = Screen.width * ApplicationModel.pathWidthFactor;
		}
		// Paths above 4 are drawn 15 percent thinner; for example, 100 becomes 85.
		if(helpPatNo> 4 ){
			lineWidth *=  0.85f;
		}
		mirroredLine = new VectorLine ("MirroredLine", linePoints2, lineTexture, lineWidth, LineType.Continuous, Joins.Weld);
		// The collider depends on the flag as it stands before the switch. Case 5 clears the flag
		// only afterwards, so a demo reaching case 5 draws this line without a collider while the
		// flag ends false.
		if (!ApplicationModel.isDemoRunning) {
			mirroredLine.collider = true;
		}
		cellPos = new Vector3 ();

		switch(helpPatNo){
			case 1:
				current = new GridPoint2(0,1);
				if(ApplicationModel.isDemoRunning){
					end = current;
				}else{
					start = current;
				}
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				
				current = new GridPoint2(2,1);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				if(ApplicationModel.isDemoRunning){
					start = current;
				}else{
					end = current;
				}
				break;

			case 2:
				current = new GridPoint2(1,0);
				if(ApplicationModel.isDemoRunning){
					end = current;
				}else{
					start = current;
				}
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				current = new GridPoint2(1,2);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				if(ApplicationModel.isDemoRunning){
					start = current;
				}else{
					end = current;
				}
				break;
			case 3:
				current = new GridPoint2(0,0);
				if(ApplicationModel.isDemoRunning){
					end = current;
				}else{
					start = current;
				}
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				current = new GridPoint2(1,1);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				current = new GridPoint2(2,2);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				if(ApplicationModel.isDemoRunning){
					start = current;
				}else{
					end = current;
				}
				break;
			case 4:
				current = new GridPoint2(0,2);
				if(ApplicationModel.isDemoRunning){
					end = current;
				}else{
					start = current;
				}
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				current = new GridPoint2(1,1);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				current = new GridPoint2(2,0);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				if(ApplicationModel.isDemoRunning){
					start = current;
				}else{
					end = current;
				}
				break;
			case 5:
				// Case 5 ends demo mode and never swaps endpoints. Its path starts at (0,1), runs
				// round the top and through the centre (1,1), and ends at (0,0).
				ApplicationModel.isDemoRunning = false;
				current = new GridPoint2(0,1);
				start = current;
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				current = new GridPoint2(0,2);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				current = new GridPoint2(1,2);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				current = new GridPoint2(2,2);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				current = new GridPoint2(1,1);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				
				current = new GridPoint2(2,0);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				current = new GridPoint2(1,0);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				
				current = new GridPoint2(0,0);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2.Add (cellPos);
				
				end = current;
				break;
			default:
				break;

		}

		
		
		mirroredLine.Draw3D ();
		VectorLine.SetCanvasCamera (Camera.main);
		VectorLine.canvas.planeDistance = 10f;
		VectorLine.canvas.sortingOrder = 0;
	}

	/// <summary>
	/// Builds the companion path in originalLine from the cells of GenerateHelpPattern with y
	/// negated; for example, (0,1),(2,1) becomes (0,-1),(2,-1). World points go to
	/// linePoints2Original, and linePoints2D is replaced as well.
	/// </summary>
	public static void GenerateHelpPattern2 (GridMap<GridPoint2> map, Texture lineTexture)
	{
		
		linePoints2D = new List <GridPoint2>();
		linePoints2Original = new List<Vector3>();
		if (PlatformChecker.IsAndroid()) {
			lineWidth = DisplayMetricsAndroid.WidthPixels*ApplicationModel.pathWidthFactor;
		} else {
			lineWidth = Screen.width * ApplicationModel.pathWidthFactor;
		}
		// Uses the same width reduction and demo collider rule as GenerateHelpPattern.
		if(helpPatNo> 4 ){
			lineWidth *=  0.85f;
		}
		originalLine = new VectorLine ("OriginalLine", linePoints2Original, lineTexture, lineWidth, LineType.Continuous, Joins.Weld);
		if (!ApplicationModel.isDemoRunning) {
			originalLine.collider = true;
		}
		cellPos = new Vector3 ();
		
		// Only case 5 writes start and end here. The Help scene runs this before GenerateHelpPattern,
		// whose endpoints then stand. The other cases leave the endpoints as they were.
		switch(helpPatNo){
			case 1:
				current = new GridPoint2(0,-1);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);
				
				current = new GridPoint2(2,-1);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);

				break;
				
			case 2:
				current = new GridPoint2(1,0);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);
				current = new GridPoint2(1,-2);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);

				break;
			case 3:
				current = new GridPoint2(0,0);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);
				current = new GridPoint2(1,-1);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);
				current = new GridPoint2(2,-2);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);

				break;
			case 4:
				current = new GridPoint2(0,-2);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);
				current = new GridPoint2(1,-1);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);
				current = new GridPoint2(2,0);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);
			
				break;
			case 5:
				
				// Start becomes (0,-1) and end becomes (0,0), the negated counterparts of case 5
				// in GenerateHelpPattern; (0,0) maps to itself.
				current = new GridPoint2(0,-1);
				start = current;
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);
				current = new GridPoint2(0,-2);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);
				current = new GridPoint2(1,-2);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);
				current = new GridPoint2(2,-2);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);
				current = new GridPoint2(1,-1);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);
				
				current = new GridPoint2(2,0);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);
				current = new GridPoint2(1,0);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);
				
				current = new GridPoint2(0,0);
				linePoints2D.Add (current);
				cellPos = map.GridToWorld (current);
				linePoints2Original.Add (cellPos);
				
				end = current;
				break;
			default:
				break;
				
		}
		
		
		
		// The canvas is configured after drawing, as in the other generators.
		originalLine.Draw3D ();
		VectorLine.SetCanvasCamera (Camera.main);
		VectorLine.canvas.planeDistance = 10f;
		VectorLine.canvas.sortingOrder = 0;
	}


}
