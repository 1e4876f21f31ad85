/*
 * Moves a player body across the mirrored grid from joystick input. Update reads the CnControls
 * axes and snaps them to one of eight 45-degree directions. If the current cell's neighbours, or
 * the last exit direction, allow that direction, Update sets nextPosition, and FixedUpdate steers
 * the Rigidbody2D toward it. Entering a cell trigger stops the body, updates start and
 * currentcell, and reports visits and collectables through SendMessage on eventObject. Leaving a
 * cell records exitDirection for the check made between cells. Start reads the mirrored grid
 * builder, the GridManager on GridRoot and LevelManager.start, so all three must be ready before
 * it runs.
 */
using UnityEngine;
using System;
using System.Collections;
using Gamelogic.Extensions;
using Gamelogic.Grids2;
using DG.Tweening;
using UnityEngine.UI;

namespace Weltaza.Games.Mirrormania
{
    public class PlayerManager : MonoBehaviour
    {
        public Camera uiCamera;
        public GameObject gridGameObject;
        public GameObject eventObject;
        public string loseEventName;
        public string nextLevelEventName;
        public string assetUpdateEventName;

        private GridManager gridManager;

        /// <summary>
        /// directionVector holds the stick input and then its projection onto the chosen direction;
        /// nextPosition is the point FixedUpdate steers toward.
        /// </summary>
        Vector3 directionVector;
        Vector3 nextPosition;
        Vector3 tempDirection;
        Vector3 tempReAdjustVector;
        /// <summary>
        /// Both hold Movement values from 0 to 7; exitDirection can also be -1 when
        /// setExitDirection finds no neighbour.
        /// </summary>
        int currentDirection;
        int exitDirection;

        IGrid<GridPoint2, SpriteCell> mirroredGrid;
        GridMap<GridPoint2> mirroredMap;

        GridPoint2 start;
        GridPoint2 end;
        CustomCell currentcell;

        bool isGameStarted;

        public GameObject smoke;

        public GameObject originalGridObj;
        public GameObject originalPlayer;

        public Text timeCollectText;
        public GameObject timeCollectPS; 

        Rigidbody2D rigidBody;
        Movement playerMovement;

        public float moveSpeed = 5.0f;

        /// <summary>
        /// Starts true because the player is placed on the start cell; the trigger callbacks keep
        /// it current after that.
        /// </summary>
        bool isTouchingCell = true;

        /// <summary>
        /// Directions run counter-clockwise from east in 45-degree steps, so adding 4 modulo 8
        /// gives the opposite direction.
        /// </summary>
        enum Movement
        {
            East = 0,
            NorthEast = 1,
            North = 2,
            NorthWest = 3,
            West = 4,
            SouthWest = 5,
            South = 6,
            SouthEast = 7
        }

        // Use this for initialization
        void Start()
        {

            rigidBody = this.gameObject.GetComponent<Rigidbody2D>();
            // The body is non-kinematic so the velocity set in FixedUpdate moves it; continuous
            // detection makes fast moves less likely to pass through cell colliders.
            rigidBody.isKinematic = false;
            rigidBody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            directionVector = rigidBody.velocity = Vector2.zero;
            nextPosition = transform.position;

            MirroredGridBuilder mirroredGridBuilder = gridGameObject.GetComponent<MirroredGridBuilder>();
            gridManager = GameObject.Find("GridRoot").GetComponent<GridManager>();

            mirroredGrid = mirroredGridBuilder.Grid;
            mirroredMap = mirroredGridBuilder.GridMap;

            start = LevelManager.start;

            // Places the player a quarter of the way from the start cell toward
            // LevelManager.linePoints2D[1] and shifts z by -1. For example, start at (0, 0) and
            // that point at (1, 0), both with z 0, give (0.25, 0, -1).
            transform.position = new Vector3(0, 0, -1) + 

                mirroredMap.GridToWorld(start) - (mirroredMap.GridToWorld(start) - mirroredMap.GridToWorld(LevelManager.linePoints2D[1])) / 4;

            currentcell = gridManager.grid[start];

            // Movement stays off until the first allowed input, so trigger callbacks before then
            // are ignored.
            isGameStarted = false;
        }

        // Update is called once per frame
        void Update()
        {
            directionVector = new Vector3(CnControls.CnInputManager.GetAxis("Horizontal"), CnControls.CnInputManager.GetAxis("Vertical"));

            // Ignores stick deflection shorter than about 0.03.
            if (directionVector.sqrMagnitude > 0.001f)
            {
                directionVector.y = -directionVector.y; // Inverting the Y axis value explicitly since its touch control joystick

                currentDirection = findMovementDirection(directionVector);

                if (!isGameStarted)
                {
                    // Until the first move, exitDirection follows the stick, so it holds a real
                    // direction before any cell is left.
                    exitDirection = currentDirection;
                }
              
                setMovementVector(directionVector);

                // From here the move uses only the stick's component along the chosen direction;
                // for example, (0.8, 0.6) is NorthEast and becomes (0.7, 0.7).
                directionVector = tempDirection; 

                Debug.Log("Player Update: isTouchingCell1 " + isTouchingCell);
                Debug.Log("Player Update: isNeighbour " + currentcell.isNeighbour(currentDirection));
                Debug.Log("Player Update: currentDirection " + currentDirection);
                Debug.Log("Player Update: exitDirection " + exitDirection);

                // While on a cell, a move is allowed toward a neighbour in this direction, or in
                // the opposite one, d - 4 or (4 + d) % 8; a negative index names no neighbour.
                if ((currentcell.isNeighbour(currentDirection) || 
                    currentcell.isNeighbour(currentDirection - 4) || 
                    currentcell.isNeighbour((4 + currentDirection)%8)) && isTouchingCell)
                {
                    nextPosition = transform.position + directionVector;
                    isGameStarted = true;
                }
                else if ( isValidDirection()  && !isTouchingCell)
                {
                    nextPosition = transform.position + directionVector;
                    isGameStarted = true;
                }

            }
        }

        void FixedUpdate()
        {
            if (isGameStarted)
            {
                // Sets the velocity to the gap to nextPosition scaled by moveSpeed, so each physics
                // step closes a share of the gap and the body settles once the stick is let go.
                rigidBody.velocity = moveSpeed * (nextPosition - transform.position);
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            
            // Trigger hits before the first move or after game over do not count as visits.
            if (!isGameStarted || ApplicationModel.isGameOver)
            {
                return;
            }

            // Halts the body on entering a cell; FixedUpdate assigns a new velocity toward
            // nextPosition on its next step.
            rigidBody.velocity = Vector2.zero;
            rigidBody.Sleep();

            gridManager.gridCellHitEvent.Invoke(other.gameObject.transform.position);

            // Rounds the touched cell's world position back to a grid point, which becomes the new
            // start for the neighbour and exit checks.
            start = mirroredMap.WorldToGridToDiscrete(other.gameObject.transform.position);
            currentcell = gridManager.grid[start];


            // Reaching LevelManager.end stops the Animator and raises the next-level event, and
            // the visit logic below still runs for that cell.
            if (start.Equals(LevelManager.end))
            {
                gameObject.GetComponent<Animator>().enabled = false;
                eventObject.SendMessage(nextLevelEventName);
            }

            Debug.Log("Player Hit: current cell" + start);

            // Only the first entry into a cell reports to assetUpdateEventName. It sends 1 if the
            // cell held a collectable, which is cleared so it cannot count twice, and 0 otherwise.
            if (!currentcell.VisitedCell)
            {
                currentcell.VisitedCell = true;
                if (currentcell.CollectableCell)
                {
                    currentcell.CollectableCell = false;
                    currentcell.ResetCollectableCell();

                    SoundManager.PlaySFX("TimeCollect");

                    eventObject.SendMessage(assetUpdateEventName, 1/*TimeIncrease*/);

                    StartCoroutine(TimeCollectAnimation(mirroredMap.GridToWorld(start)));

                    Instantiate<GameObject>(timeCollectPS, other.gameObject.transform.position, Quaternion.identity);
                }
                else
                {
                    eventObject.SendMessage(assetUpdateEventName, 0);
                }
            }
        }

        void OnTriggerStay2D(Collider2D other)
        {
            // This runs on every physics step while overlapping a cell, which undoes the false set
            // by OnTriggerExit2D when the player leaves one cell while still inside another.
            isTouchingCell = true;
        }

        void OnTriggerExit2D(Collider2D other)
        {
            Debug.Log("Player Exit: position" + other.gameObject.transform.position); 

            isTouchingCell = false;
            // Records which neighbour the player is heading toward, for isValidDirection to use
            // while between cells.
            setExitDirection();

            Debug.Log("Player Exit: exitDirection " + exitDirection);
        }

        /// <summary>
        /// Puts the text at the collected cell and fades it in over 0.2 seconds. It then moves the
        /// text up 0.6 and fades it out over 0.5 seconds; the coroutine does not wait for this last
        /// part.
        /// </summary>
        IEnumerator TimeCollectAnimation(Vector3 currentPos)
        {
            (timeCollectText.GetComponent<RectTransform>()).position = currentPos;

            yield return timeCollectText.DOFade(1.0f, .2f).WaitForCompletion();

            (timeCollectText.GetComponent<RectTransform>()).DOMoveY(currentPos.y +.6f, .5f);

            timeCollectText.DOFade(0.0f, .5f);

            yield return null;
        }

        void OnCollisionEnter2D(Collision2D other)
        {
            
            if(!isGameStarted) { return; }

            // Only an object named MirroredLine stops the body here, and only until FixedUpdate
            // sets the velocity again.
            if (other.gameObject.name.Equals("MirroredLine"))
            {
                rigidBody.velocity = Vector2.zero;
            }

        }

        int findMovementDirection(Vector3 directionVector)
        {
            // Atan2 gives an angle in degrees from -180 to 180; negative values and 0 are moved
            // into (0, 360], so 0 falls in the East range.
            double angle = Math.Atan2(directionVector.y, directionVector.x) * 180 / Math.PI;

            angle = angle > 0 ? angle : (360 + angle);

            // Each 45-degree sector centred on a Movement direction maps to that direction; for
            // example, 100 degrees lies in (67.5, 112.5] and gives North.
            if ((angle > 337.5 && angle <= 360) || (angle >= 0 && angle <= 22.5))
            {
                playerMovement = Movement.East;         //Right
            }
            else if (angle > 22.5 && angle <= 67.5)
            {
                playerMovement = Movement.NorthEast;    // Up Right  
            }
            else if (angle > 67.5 && angle <= 112.5)
            {
                playerMovement = Movement.North;        // Up  
            }
            else if (angle > 112.5 && angle <= 157.5)
            {
                playerMovement = Movement.NorthWest;   //Left Up
            }
            else if (angle > 157.5 && angle <= 202.5)
            {
                playerMovement = Movement.West;     // Left
            }
            else if (angle > 202.5 && angle <= 247.5)
            {
                playerMovement = Movement.SouthWest;  // Down Left
            }
            else if (angle > 247.5 && angle <= 292.5)
            {
                playerMovement = Movement.South;     // Down 
            }
            else if (angle > 292.5 && angle <= 337.5)
            {
                playerMovement = Movement.SouthEast;  // Right Down  
            }

            // This is the position in the enum's value array, which equals the int value because
            // the values run 0 to 7 in order.
            return Array.IndexOf(Enum.GetValues(typeof(Movement)), playerMovement);
        }

        /// <summary>
        /// Sets end to the neighbouring grid point in currentDirection and tempDirection to the
        /// input projected onto that direction's axis; the parameter shadows the field.
        /// </summary>
        void setMovementVector(Vector3 directionVector)
        {
            switch (currentDirection)
            {
                case (int)Movement.East:
                    end = start + RectPoint.East;
                    tempDirection = Vector3.Project(directionVector, new Vector2(1, 0));
                    break;

                case (int)Movement.NorthEast:
                    end = start + RectPoint.NorthEast;
                    tempDirection = Vector3.Project(directionVector, new Vector2(1, 1));
                    break;

                case (int)Movement.North:
                    end = start + RectPoint.North;
                    tempDirection = Vector3.Project(directionVector, new Vector2(0, 1));
                    break;

                case (int)Movement.NorthWest:
                    end = start + RectPoint.NorthWest;
                    tempDirection = Vector3.Project(directionVector, new Vector2(-1, 1));
                    break;

                case (int)Movement.West:
                        end = start + RectPoint.West;
                    tempDirection = Vector3.Project(directionVector, new Vector2(-1, 0));
                    break;

                case (int)Movement.SouthWest:
                    end = start + RectPoint.SouthWest;
                    tempDirection = Vector3.Project(directionVector, new Vector2(-1, -1));
                    break;

                case (int)Movement.South:
                    end = start + RectPoint.South;
                    tempDirection = Vector3.Project(directionVector, new Vector2(0, -1));
                    break;

                case (int)Movement.SouthEast:
                    end = start + RectPoint.SouthEast;
                    tempDirection = Vector3.Project(directionVector, new Vector2(1, -1));
                    break;
            }
        }

        bool isValidDirection()
        {         
            // True when currentDirection equals exitDirection or is its opposite; for example,
            // exit 1 (NorthEast) allows 1 and 5.
            if (currentDirection == exitDirection || Math.Abs(currentDirection - exitDirection) == 4 || (currentDirection + 4) % 8 == exitDirection)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reports whether the point one tempDirection step ahead lies exactly on the line through
        /// the world positions of start and end, using the two-point line equation. It returns
        /// false whenever the player is off a cell.
        /// </summary>
        bool isAdjustingPlayerPosition()
        {
            if(!isTouchingCell)
            {
                return false;
            }

            tempReAdjustVector = transform.position + tempDirection;

            float pointX1 = mirroredMap.GridToWorld(start).x;
            float pointX2 = mirroredMap.GridToWorld(end).x;
            float pointY1 = mirroredMap.GridToWorld(start).y;
            float pointY2 = mirroredMap.GridToWorld(end).y;

            if(((pointY2 - pointY1) * tempReAdjustVector.x) + ((pointX1 - pointX2) * tempReAdjustVector.y) + ((pointX2 * pointY1) - (pointX1 * pointY2)) == 0)
            {
                return true;
            }
            else{
                return false;
            }
        }

        /// <summary>
        /// Picks the exit neighbour by comparing the world distances from the player to the current
        /// cell's neighbours.
        /// </summary>
        void setExitDirection()
        {
            GridPoint2 minStart1 = start;
            GridPoint2 minStart2 = start;
            GridPoint2 minStart3 = start;

            float distance1 = 0, distance2 = 0, distancesDifference = 0;

            int idx1 = -1, idx2 = -1;

            // The first neighbour found sets distance1, minStart2 and idx1; each later one
            // overwrites distance2, minStart3 and idx2, so the last neighbour becomes the second
            // candidate.
            for (int i = 0; i < 8; ++i)
            {
                if (currentcell.isNeighbour(i)) 
                {
                    switch (i)
                    {
                        case (int)Movement.East:
                            minStart1 = start + RectPoint.East;
                            break;
                        case (int)Movement.NorthEast:
                            minStart1 = start + RectPoint.NorthEast;
                            break;
                        case (int)Movement.North:
                            minStart1 = start + RectPoint.North;
                            break;
                        case (int)Movement.NorthWest:
                            minStart1 = start + RectPoint.NorthWest;
                            break;
                        case (int)Movement.West:
                            minStart1 = start + RectPoint.West;
                            break;
                        case (int)Movement.SouthWest:
                            minStart1 = start + RectPoint.SouthWest;
                            break;
                        case (int)Movement.South:
                            minStart1 = start + RectPoint.South;
                            break;
                        case (int)Movement.SouthEast:
                            minStart1 = start + RectPoint.SouthEast;
                            break;
                    }

                    if ((distance1).CompareTo(0) == 0)
                    {
                        distance1 = Vector3.Distance(mirroredMap.GridToWorld(start), mirroredMap.GridToWorld(minStart1));
                        minStart2 = minStart1;
                        idx1 = i;
                    }
                    else
                    {
                        distance2 = Vector3.Distance(mirroredMap.GridToWorld(start), mirroredMap.GridToWorld(minStart1));
                        minStart3 = minStart1;
                        idx2 = i;
                    }
                }
            }

            // With equal step lengths, such as two orthogonal neighbours, whichever neighbour is
            // nearer the player wins, and idx1 wins a tie. With no neighbours, both distances stay
            // 0 and exitDirection becomes -1.
            if (Mathf.Approximately(distance1, distance2))
            {
                distance1 = Vector3.Distance(mirroredMap.GridToWorld(minStart2), transform.position);
                distance2 = Vector3.Distance(mirroredMap.GridToWorld(minStart3), transform.position);

                exitDirection = (distance1 > distance2) ? idx2 : idx1;
            }
            else
            {
                // With unequal step lengths, such as one orthogonal and one diagonal neighbour,
                // the longer step's distance to the player is cut by the difference. For example,
                // steps of 1 and 1.41 with the player 0.9 and 1.2 away give 0.9 and 0.79, so the
                // diagonal wins. With a single neighbour, the triangle inequality makes that
                // neighbour's index the result.
                distancesDifference = (distance1 > distance2) ? distance1 - distance2 : distance2 - distance1;

                if (distance1 > distance2)
                {
                    distance1 = Vector3.Distance(mirroredMap.GridToWorld(minStart2), transform.position) - distancesDifference;
                    distance2 = Vector3.Distance(mirroredMap.GridToWorld(minStart3), transform.position);
                }
                else
                {
                    distance1 = Vector3.Distance(mirroredMap.GridToWorld(minStart2), transform.position);
                    distance2 = Vector3.Distance(mirroredMap.GridToWorld(minStart3), transform.position) - distancesDifference;
                }

                exitDirection = (distance1 > distance2) ? idx2 : idx1;
            }
        }
    }
}
