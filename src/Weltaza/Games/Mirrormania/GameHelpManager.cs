/*
 * Runs the help screens of the mirror game, where one player moves on a mirrored grid and a second
 * player copies each move on the original grid with Y flipped. LevelManager.helpPatNo picks the
 * pattern: while ApplicationModel.isDemoRunning is set, the two players shuttle between start and
 * end by themselves while a joystick and finger image act out the input. After the second arrival
 * of the demo, the same pattern is reloaded for the user to play. In play, Update turns stick
 * input into one of eight directions and a target, FixedUpdate pulls both rigidbodies toward their
 * targets, and OnTriggerEnter2D syncs grid state with each touched cell. Reaching the end cell
 * loads the next pattern or, at pattern 5, shows the closing panel.
 */
using MadLevelManager;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Gamelogic.Grids2;
using System;
using UnityEngine.UI;

namespace Weltaza.Games.Mirrormania
{
public class GameHelpManager : MonoBehaviour
{
	public Image screenTransition;
	public Camera uiCamera;

	public GameObject gridGameObject;
    public GameObject eventObject;
    public string loseEventName;
	public string nextHelpLevelEventName;

	private GridManager gridManager1;
    private GridManager gridManager2;

	public Image joyStickMain;
	public Image joyStick;
    public Image helpFinger;

    public Image helpTextPanel;

	public Button nextLevelButton;
	public Button previousLevelButton;
    public Button gamePlayButton;

	public Text helpTextObject1;
	public Text helpTextObject2;
	public Text helpTextObject3;
    public Text helpTextObject4;

	public float moveSpeed = 5f;
    private bool isTouchingCell = true;
    public float speedCoefficient1 = 1f;
    public float speedCoefficient2 = 1f;
    public float maxSpeed = 10f;
    /// <summary>
    /// Length in seconds of the joystick animation loop in LerpJoyStickObject.
    /// </summary>
    private float timeOfTravel = 3f; 

    private Vector3 directionVector1;
    private Vector3 directionVector2;
    private Vector3 tempDirection;
    private Vector3 movedDistance;
    private Vector3 directionVector; 
    private Vector3 nextPosition1;
    private Vector3 nextPosition2;
    private Vector3 tempReAdjustVector;

    private IGrid<GridPoint2, SpriteCell> mirroredGrid;
    private IGrid<GridPoint2, SpriteCell> originalGrid;

    private GridMap<GridPoint2> mirroredMap;
    private GridMap<GridPoint2> originalMap;

    private GridPoint2 start;
    private GridPoint2 end;
	private GridPoint2 current;
	private GridPoint2 temp; 

    private IEnumerable<GridPoint2> pathPoints;
    private CustomCell currentcell1;
    private CustomCell currentcell2;
    private int currentDirection;
    private int previousDirection;
    private bool isPlayingEnabled;
    private bool isToggleRequired = true;

	public GameObject smoke;
	public GameObject mirroredGridObj;
    public GameObject originalGridObj;
	public GameObject originalPlayer;


    private Vector3 finalPosition1;
    private Vector3 finalPosition2;

    Rigidbody2D rigidbody2D1;
    Rigidbody2D rigidbody2D2;
	private float currentTime=0f; 
	private float normalizedValue=0f;
	private bool isHelpStarted = false;
	private bool isGameStarted = false;

    /// <summary>
    /// Knob offsets for the animated joystick: each pattern moves between an opposite pair, for
    /// example pattern 1 from (30,0) to (-30,0). The diagonals use 22 so their length, about 31.1,
    /// is close to 30.
    /// </summary>
    Vector2 helpVector0 = new Vector2(0, 0);
    Vector2 helpVector1 = new Vector2(30,0);
    Vector2 helpVector2 = new Vector2(-30,0);
    Vector2 helpVector3 = new Vector2(0,-30);
    Vector2 helpVector4 = new Vector2(0,30);
    Vector2 helpVector5 = new Vector2(22,-22);
    Vector2 helpVector6 = new Vector2(-22,22);
    Vector2 helpVector7 = new Vector2(22,22);
    Vector2 helpVector8 = new Vector2(-22,-22);

	Vector2 startVector;
	Vector2 endVector;
	Vector2 tempVector;

	/// <summary>
	/// Counts demo arrivals at the start or end cell: the first one turns the demo around, the
	/// second ends it.
	/// </summary>
	private int visitCount = 0;
	Movement playerMovement;
	enum Movement
	{
		East, NorthEast, North, NorthWest, West, SouthWest, South, SouthEast
	}
	private void Update()
	{


		// In the demo, movement comes from the isHelpStarted branch of FixedUpdate, so stick input
		// is ignored.
		if (ApplicationModel.isDemoRunning)
			return;
		
		directionVector = new Vector3(CnControls.CnInputManager.GetAxis("Horizontal"), CnControls.CnInputManager.GetAxis("Vertical"));
		
		// Dead zone: a squared magnitude of 0.001 is a stick deflection of about 0.03.
		if(directionVector.sqrMagnitude > 0.001f)
		{
			// This vertical flip is necessary due to co-ordinate system difference between grid and a joystick
			// Without this flip, the character moves in the opposite direction
			directionVector.y=-directionVector.y;
			Debug.Log("GameHelp Update  "+directionVector);
			currentDirection = findMovementDirection(directionVector);
			// Sets end to the neighbouring cell and tempDirection to the input projected onto that
			// direction's axis. For example, input (0.9, 0.2) is East and projects to (0.9, 0), so
			// the move snaps to one of eight lines.
			setMovementVector(directionVector);
			directionVector = tempDirection;

			// A move is taken only if the current cell links that way, if it reverses the previous
			// move, or if the step keeps the player on the line from start to end.
			if (currentcell1.isNeighbour(currentDirection) || isOppositeDirection() || isAdjustingPlayerPosition())
			{

				nextPosition1 = transform.position + directionVector;
                // The original grid is the mirror image in Y, so its player gets the same step
                // with y negated.
                nextPosition2 = originalPlayer.transform.position + new Vector3(directionVector.x, -directionVector.y, directionVector.z);

				isGameStarted = true;
				previousDirection = currentDirection;

				// A move cancels the idle timer; StopCoroutine by name stops every running
				// instance of it.
				if(LevelManager.helpPatNo<5)
					StopCoroutine("WaitForUserInput");
			}
		}
		else if(LevelManager.helpPatNo<5)
		{
			// With no input, an idle timer is started; after 5 seconds it replays the pattern as a
			// demo.
			StartCoroutine("WaitForUserInput");
		}
	}

    IEnumerator WaitForUserInput()
    {
		yield return new WaitForSeconds(5);
		OnReplayHelpLevel();

    }

	// Use this for initialization
	void Start()
    {

        Debug.Log("GameHelp Start ");

		// Previous is hidden on the first pattern, Next on the last (pattern 5).
		previousLevelButton.gameObject.SetActive(LevelManager.helpPatNo > 1);
		nextLevelButton.gameObject.SetActive(LevelManager.helpPatNo < 5);

		helpFinger.gameObject.SetActive (LevelManager.helpPatNo < 5);

		manageHelpTextVisiblity ();
	
        MirroredGridBuilder gridBuider = gridGameObject.GetComponent<MirroredGridBuilder>();

        gridManager1 = GameObject.Find("GridRootHelp").GetComponent<GridManager>();
        gridManager2 = GameObject.Find("OriginalGridRoot").GetComponent<GridManager>();

        mirroredGrid = gridBuider.Grid;
        mirroredMap = gridBuider.GridMap;

        start = LevelManager.start;
        end = LevelManager.end;


        Debug.Log("GameHelp Start  "+start);
        Debug.Log("GameHelp Start  End"+end);

        rigidbody2D1 = GetComponent<Rigidbody2D>();
        rigidbody2D2 = originalPlayer.GetComponent<Rigidbody2D>();

        originalGrid = originalGridObj.GetComponent<OriginalGridBuilder>().Grid;
        originalMap = originalGridObj.GetComponent<OriginalGridBuilder>().GridMap;

		// This later call decides, so the finger is shown only while the demo runs.
		helpFinger.gameObject.SetActive (ApplicationModel.isDemoRunning);

        if (!ApplicationModel.isDemoRunning)
        {
            initPlayingField();
        }
        else
        {

            joyStickMain.GetComponent<CnControls.SimpleJoystick>().enabled = false;

            // Demo players sit at z = -10 on the start cell centre, not offset along the path as
            // in play.
            transform.position = mirroredMap.GridToWorld(start) + new Vector3(0, 0, -10);

            originalPlayer.transform.position = originalMap.GridToWorld(new GridPoint2(start.X, -start.Y)) + new Vector3(0, 0, -10);

			// Patterns 1 to 4 choose the joystick animation; any other value leaves both vectors
			// zero.
			switch(LevelManager.helpPatNo)
			{
			case 1: startVector = helpVector1;endVector = helpVector2;break;
			case 2: startVector = helpVector3;endVector = helpVector4;break;
			case 3: startVector = helpVector5;endVector = helpVector6;break;
			case 4: startVector = helpVector7;endVector = helpVector8;break;


			}
   
        }
    }


    /// <summary>
    /// Prepares user play: enables the stick, zeroes both velocities and places both players at the
    /// start of the path.
    /// </summary>
    void initPlayingField()
	{
		joyStickMain.GetComponent<CnControls.SimpleJoystick>().enabled = true;
        isPlayingEnabled = true;
        rigidbody2D1.isKinematic = false;
        rigidbody2D1.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        rigidbody2D2.velocity = rigidbody2D1.velocity = directionVector = Vector3.zero;
        nextPosition1 = transform.position;

        // Places the player one eighth of the way from start toward the second path point, one
        // unit nearer the camera. Example: start at world (0,0) and next point at (8,0) give (1,0)
        // with z reduced by 1.
        transform.position = new Vector3(0, 0, -1) + mirroredMap.GridToWorld(start) - (mirroredMap.GridToWorld(start) - mirroredMap.GridToWorld(LevelManager.linePoints2D[1])) / 8;


        originalPlayer.transform.position = new Vector3(0, 0, -1) + originalMap.GridToWorld(new GridPoint2(start.X, -start.Y))
            - (originalMap.GridToWorld(new GridPoint2(start.X, -start.Y)) - originalMap.GridToWorld(new GridPoint2(LevelManager.linePoints2D[1].X, -LevelManager.linePoints2D[1].Y))) / 8;

        // Seeds the cell used by the neighbour check in Update; isGameStarted stays false, so
        // FixedUpdate leaves the bodies still until the first accepted input.
        currentcell1 = gridManager1.grid[start];
		isGameStarted = false;

    }

	/// <summary>
	/// normalizedValue is currentTime × 2 here, and Vector2.Lerp clamps it to 1, so the knob and
	/// finger reach endVector after 0.5 s. The loop keeps setting that value until currentTime
	/// passes 3 s.
	/// </summary>
	IEnumerator LerpJoyStickObject()
	{
		while (currentTime <= timeOfTravel)
		{
			Debug.Log("toggleMovingState: LerpJoyStickObject");
			currentTime += Time.deltaTime;
			normalizedValue = (currentTime / 1.5f) * timeOfTravel; 
			joyStick.rectTransform.offsetMin = Vector2.Lerp(startVector,endVector,normalizedValue);
			joyStick.rectTransform.offsetMax= Vector2.Lerp(startVector,endVector,normalizedValue);
			helpFinger.rectTransform.offsetMin = Vector2.Lerp(startVector,endVector,normalizedValue);
			helpFinger.rectTransform.offsetMax= Vector2.Lerp(startVector,endVector,normalizedValue);
			yield return null;
		}
	}

    /// <summary>
    /// Fires when a player enters a cell collider; the cell position drives both play and demo
    /// logic.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
     	

        Debug.Log("GameObject Hit: " + other.gameObject.transform.position);
 
		if (!ApplicationModel.isDemoRunning)
        {
			// Both bodies stop at every cell, so each new move needs fresh input from Update.
			rigidbody2D1.velocity = rigidbody2D2.velocity = Vector2.zero;
			gridManager1.gridCellHitEvent.Invoke(other.gameObject.transform.position);
			
			// start becomes the cell just entered, so the next direction and line check are
			// measured from it.
			start = mirroredMap.WorldToGridToDiscrete(other.gameObject.transform.position);
			 
			currentcell1 = gridManager1.grid[start];
			currentcell2 = gridManager2.grid[new GridPoint2(start.X, -start.Y)];
			
			// Arriving at the end cell: patterns below 5 move on to the next pattern; pattern 5
			// hides the board and shows the closing text and the Play button.
			if (start.Equals(LevelManager.end))
			{
				if(LevelManager.helpPatNo<5)
				{
					OnNextHelpLevel();
					return;
				}
				else
				{
					GetComponent<Animator>().enabled = false; 
					helpTextPanel.gameObject.SetActive(true);
					helpTextObject2.gameObject.SetActive (false);
					helpTextObject3.gameObject.SetActive (true);
                    helpTextObject4.gameObject.SetActive (true);
                    transform.gameObject.SetActive (false);
                    
                    mirroredGridObj.SetActive (false);
					joyStickMain.GetComponent<CnControls.SimpleJoystick> ().enabled = false;
					gamePlayButton.gameObject.SetActive (true);
                    GameObject.Find("MirroredLine").SetActive(false);

                    // Lerp between two equal points gives helpVector0, putting the joystick image
                    // back at its centre.
                    joyStick.rectTransform.offsetMin = Vector2.Lerp(helpVector0,helpVector0,normalizedValue);
                    joyStick.rectTransform.offsetMax = Vector2.Lerp(helpVector0,helpVector0,normalizedValue);
				}
			}
			
			// The first visit marks the cell and clears its collectable; the matching cell on the
			// original grid (Y flipped) is cleared too.
			if (!currentcell1.VisitedCell)
			{
				currentcell1.VisitedCell = true;
                if (currentcell1.CollectableCell)
                {
                    currentcell1.CollectableCell = false;
                    currentcell1.ResetCollectableCell();
                    currentcell2.CollectableCell = false;
                    currentcell2.ResetCollectableCell();
                }
			}

        }
		else
		{
			gridManager1.gridCellHitEvent.Invoke(other.gameObject.transform.position);
			current = mirroredMap.WorldToGridToDiscrete(other.gameObject.transform.position);
			 
			currentcell1 = gridManager1.grid[start];

			// After a toggle, the next trigger only re-arms the flag, so one arrival is counted
			// once even when the player touches the cell a second time.
			if (isToggleRequired) 
			{
				if (current.Equals(LevelManager.start) || current.Equals(LevelManager.end)) {
					visitCount++;
					if (visitCount < 2) {
						isHelpStarted = false;
						toggleMovingState ();
						isToggleRequired = false;
					} else {
						// The second arrival ends the demo and reloads Help with the same pattern
						// for the user.
						ApplicationModel.isDemoRunning = false;
						MadLevelManager.MadLevel.LoadLevelByName ("Help");
					}
				}	
			}
			else
				isToggleRequired = true;	   
		}
	}

    /// <summary>
    /// Turns the demo around: swaps start and end, places both players on the new start and sets
    /// the far cell as the target for FixedUpdate.
    /// </summary>
    void toggleMovingState()
	{
        temp = start;
        start = end;
        end = temp;

		transform.position = mirroredMap.GridToWorld(start) + new Vector3(0, 0, -10);

        originalGrid = originalGridObj.GetComponent<OriginalGridBuilder>().Grid;
        originalMap = originalGridObj.GetComponent<OriginalGridBuilder>().GridMap;

        originalPlayer.transform.position = originalMap.GridToWorld(new GridPoint2(start.X, -start.Y)) + new Vector3(0, 0, -10);

		finalPosition1 = mirroredMap.GridToWorld(end) + new Vector3(0, 0, -10);

        finalPosition2 = originalMap.GridToWorld(new GridPoint2(end.X, -end.Y)) + new Vector3(0, 0, -10);



		isHelpStarted = true;

		// The joystick animation is reversed with the path so the knob points the way the players
		// move.
		tempVector = startVector;
		startVector = endVector;
		endVector = tempVector;
		Debug.Log("toggleMovingState: StartCoroutine");

		StopCoroutine (LerpJoyStickObject());
		// Resetting currentTime before starting makes the new animation run from the beginning.
		currentTime=0;
		StartCoroutine (LerpJoyStickObject());

    }

    void FixedUpdate()
	{
		if (!ApplicationModel.isDemoRunning && isGameStarted)
		{ 
			// Velocity is moveSpeed times the remaining offset, so each physics step closes a share
			// of it and the body settles once the stick is let go. For example, an offset of 0.1
			// with moveSpeed 5 gives 0.5 units/s.
			rigidbody2D1.velocity = moveSpeed * (nextPosition1 - transform.position);
			rigidbody2D2.velocity = moveSpeed * (nextPosition2 - originalPlayer.transform.position);
		}
		else if (isHelpStarted)
		{
			
			// Demo motion: heads straight for the target. The clamp between 1.5 and 1.5 makes the
			// speed 1.5 units/s for any distance.
			directionVector1 = (finalPosition1 - transform.position).normalized;
			float distance1 = Vector3.Distance(finalPosition1, transform.position);
			float movmentSpeed1 = Mathf.Clamp(distance1 * speedCoefficient1, 1.5f, 1.5f);
			rigidbody2D1.velocity = directionVector1 * movmentSpeed1;	
			
			directionVector2 = (finalPosition2 - originalPlayer.transform.position).normalized;
			float distance2 = Vector3.Distance(finalPosition2, originalPlayer.transform.position);
			float movmentSpeed2 = Mathf.Clamp(distance2 * speedCoefficient2, 1.5f, 1.5f);
			rigidbody2D2.velocity = directionVector2 * movmentSpeed2;
		}
    }

    /// <summary>
    /// Sorts the stick direction into eight 45° sectors centred on the compass points.
    /// </summary>
    private int findMovementDirection(Vector3 directionVector)
    {

        double angle = Math.Atan2(directionVector.y, directionVector.x) * 180 / System.Math.PI;
        // Atan2 gives (-180, 180]; negatives get 360 added. Example: (1,1) gives 45, which is
        // NorthEast; an angle of exactly 0 becomes 360 and still counts as East.
        angle = angle > 0 ? angle : 360 + angle;

        if ((angle > 337.5) || (angle <= 22.5))
		{
			playerMovement = Movement.East;
		}
        else if ((angle > 22.5) && (angle <= 67.5))
		{
			playerMovement = Movement.NorthEast;
		}
        else if ((angle > 67.5) && (angle <= 112.5))
		{
			playerMovement = Movement.North;
		}
        else if ((angle > 112.5) && (angle <= 157.5))
		{
			playerMovement = Movement.NorthWest;
		}
        else if ((angle > 157.5) && (angle <= 202.5))
		{
			playerMovement = Movement.West;
		}
        else if ((angle > 202.5) && (angle <= 247.5))
		{
			playerMovement = Movement.SouthWest;
		}
        else if ((angle > 247.5) && (angle <= 292.5))
		{
			playerMovement = Movement.South;
		}
		else if ((angle > 292.5) && (angle <= 337.5))
		{
			playerMovement = Movement.SouthEast;
		}
		
		// Returns the enum position (0 to 7), which matches the cases in setMovementVector.
		return Array.IndexOf(Enum.GetValues(typeof(Movement)), playerMovement);
    }

    /// <summary>
    /// Switches on the currentDirection field, not on the argument, so findMovementDirection must
    /// run first.
    /// </summary>
    private void setMovementVector(Vector3 directionVector)
		{
			
			switch (currentDirection)
			{
			case (int)Movement.East:				
				end = start + RectPoint.East;
				tempDirection = Vector3.Project(directionVector, new Vector2(1,0));
				break;
			case (int)Movement.NorthEast:
				end = start + RectPoint.NorthEast;
				tempDirection = Vector3.Project(directionVector, new Vector2(1,1));
				break;
			case (int)Movement.North:
				end = start + RectPoint.North;
				tempDirection =  Vector3.Project(directionVector, new Vector2(0,1));
				break;
			case (int)Movement.NorthWest:
				end = start + RectPoint.NorthWest;
				tempDirection = Vector3.Project(directionVector, new Vector2(-1,1));
				break;
			case (int)Movement.West:
				end = start + RectPoint.West;
				tempDirection =  Vector3.Project(directionVector, new Vector2(-1,0));
				break;
			case (int)Movement.SouthWest:
				end = start + RectPoint.SouthWest;
				tempDirection = Vector3.Project(directionVector, new Vector2(-1,-1));
				break;
			case (int)Movement.South:
				end = start + RectPoint.South;
				tempDirection = Vector3.Project(directionVector, new Vector2(0,-1));
				break;
			case (int)Movement.SouthEast:   
				end = start + RectPoint.SouthEast;
				tempDirection = Vector3.Project(directionVector, new Vector2(1,-1));
				break;
			}
		}

    private bool isOppositeDirection()
    {

        // An absolute difference of 4 means opposite directions in the 8-way order, for example
        // East 0 and West 4. Before the first move there is no previous direction to reverse.
        int difference = Math.Abs(currentDirection - previousDirection);
        
		if (difference == 4 && isGameStarted)
        {           
            return true;
        }

        return false;
	}

    /// <summary>
    /// Tests whether the position after the projected step lies on the straight line through the
    /// world centres of the start and end cells.
    /// </summary>
    private bool isAdjustingPlayerPosition()
    {
        if (!isTouchingCell)
        {
            return false;
        }

        tempReAdjustVector = transform.position + tempDirection;

		float x1 = (mirroredMap.GridToWorld(start)).x;
		float x2 = (mirroredMap.GridToWorld(end)).x;
		
		float y1 = (mirroredMap.GridToWorld(start)).y;
		float y2 = (mirroredMap.GridToWorld(end)).y;
		
        // Line test with exact float equality. Example: start (0,0), end (1,0) reduce it to -y, so
        // it is true only when y is exactly 0.
        return (((y2-y1)*(tempReAdjustVector.x)+(x1-x2)*(tempReAdjustVector.y)+(x2*y1-x1*y2)) == 0 ? true : false);
    }

	/// <summary>
	/// Advances the pattern and reloads Help; patterns below 5 open as a demo, pattern 5 as user
	/// play.
	/// </summary>
	public void OnNextHelpLevel()
	{
		LevelManager.helpPatNo++;
		if (LevelManager.helpPatNo == 5)
			ApplicationModel.isDemoRunning = false;
		else
			ApplicationModel.isDemoRunning = true;
		
		SoundManager.PlaySFX("ButtonClick");
		MadLevel.LoadLevelByName("Help");
	}

	/// <summary>
	/// Going back always opens the earlier pattern as a demo.
	/// </summary>
	public void OnPreviousHelpLevel()
	{
		ApplicationModel.isDemoRunning = true;
		SoundManager.PlaySFX("ButtonClick");
		LevelManager.helpPatNo--;
		MadLevel.LoadLevelByName("Help");
	}

	/// <summary>
	/// Reloads the current pattern with the same demo rule as OnNextHelpLevel.
	/// </summary>
	public void OnReplayHelpLevel()
	{	
		if (LevelManager.helpPatNo == 5)
			ApplicationModel.isDemoRunning = false;
		else
			ApplicationModel.isDemoRunning = true;

		SoundManager.PlaySFX("ButtonClick");
		MadLevel.LoadLevelByName("Help");
	}

	/// <summary>
	/// Leaving help resets the pattern to 1 and requests a banner ad before loading the menu.
	/// </summary>
	public void OnHomeButtonClick()
	{
		SoundManager.PlaySFX("ButtonClick");
        ApplicationModel.isLaunchingHelp = false;
		LevelManager.helpPatNo = 1;
		GameObject.Find ("AdGameObject").GetComponent<AdManager> ().RequestBanner ();
        MadLevel.LoadLevelByName("Main Menu");
	}

	public void OnPlayButtonClick()
	{
		SoundManager.PlaySFX("ButtonClick");
        ApplicationModel.isLaunchingHelp = false;
        LevelManager.helpPatNo = 1;
		GameObject.Find ("AdGameObject").GetComponent<AdManager> ().RequestBanner ();
        MadLevel.LoadLevelByName("Level");
	}

	/// <summary>
	/// Text 1 belongs to patterns 1 to 4, text 2 to pattern 5 and above.
	/// </summary>
	private void manageHelpTextVisiblity()
	{
		Debug.Log ("manageHelpTextVisiblity  " + LevelManager.helpPatNo);
		helpTextObject1.gameObject.SetActive (LevelManager.helpPatNo < 5);
		helpTextObject2.gameObject.SetActive (LevelManager.helpPatNo > 4);
	}
}
}
