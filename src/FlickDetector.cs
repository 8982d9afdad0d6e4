/*
 * Turns touches into ball throws: each finger gets a FlickData slot indexed by its fingerId,
 * created when the touch begins and filled in as it moves and ends. While a touch is held, the
 * picked ball is moved toward the touch on a fixed world depth and kept inside screen limits, and
 * the flick's start point keeps being reset to where the finger was holdDelay seconds before. On
 * release the start-to-end movement is checked for length, duration and direction. A valid flick
 * is turned into a target X and an arc height before the ball is shot.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Per-touch record of the picked ball, the input positions and times used to measure the flick,
/// and the computed throw target.
/// </summary>
[System.Serializable]
public class FlickData
{
    public Ball targetBall;

    public Vector3 inputPosition;
    public Vector3 startPosition; // Holding the ball
    public Vector3 endPosition; // Release the ball
    public Vector3 targetYZ; // Ball target in scene

    /// <summary>
    /// Squared length of the flick, so minDistance is compared in squared units.
    /// </summary>
    public float flickDistance;
    public float startTime;
    public float endTime;
    public float flickTime;

    /// <summary>
    /// Input and start position begin equal, so the ball is first pulled toward the point where the
    /// touch began.
    /// </summary>
    public FlickData(Ball targetBall, Vector3 inputPosition, float startTime)
    {
        this.targetBall = targetBall;
        this.inputPosition = inputPosition;
        this.startPosition = inputPosition;
        this.startTime = startTime;
    }

    public Vector3 BallPosition
    {
        get { return targetBall.transform.position; }
        set { targetBall.transform.position = value; }
    }

    /// <summary>
    /// Called holdDelay seconds after a hold frame, so the start trails the finger and a flick
    /// covers only its last stretch of movement.
    /// </summary>
    public void SetStartData(Vector3 startPosition, float startTime)
    {
        inputPosition = startPosition;
        this.startPosition = startPosition;
        this.startTime = startTime;
    }

    public void SetEndData(Vector3 endPosition, float endTime)
    {
        this.endPosition = endPosition;
        this.endTime = endTime;
        flickTime = endTime - startTime;
        // Squared magnitude avoids a square root, for example a move of (3, 4) gives 25, not 5.
        flickDistance = (endPosition - startPosition).sqrMagnitude;
    }

    public Vector3 FlickDistanceVector
    {
        get { return endPosition - startPosition; }
    }

    public bool IsUpwardFlick
    {
        get { return endPosition.y > startPosition.y; }
    }

    /// <summary>
    /// Keeps the ball's pull point inside the four limit transforms, comparing in screen pixels and
    /// writing the clamped world X or Y back; Z stays that of inputPosition.
    /// </summary>
    public Vector3 ApplyLimits(
            Transform top, 
            Transform bottom, 
            Transform left, 
            Transform right,
            Canvas hud)
    {
        Vector3 newPosition = inputPosition;

        Vector3 topScreen = Camera.main.WorldToScreenPoint(top.position);
        Vector3 bottomScreen = Camera.main.WorldToScreenPoint(bottom.position);
        Vector3 rightScreen = Camera.main.WorldToScreenPoint(right.position);
        Vector3 leftScreen = Camera.main.WorldToScreenPoint(left.position);

        // A higher screen Y means higher on screen, so a point above the top limit is pulled down
        // to it.
        if (topScreen.y < Camera.main.WorldToScreenPoint(inputPosition).y)
        {
            // Uses the same depth as GetInputToWorldPos so clamped and unclamped points lie on one
            // plane.
            newPosition.y = Camera.main.ScreenToWorldPoint(
                    new Vector3(topScreen.x, topScreen.y, hud.planeDistance + 1f)).y;
        }
        if (bottomScreen.y > Camera.main.WorldToScreenPoint(inputPosition).y)
        {
            newPosition.y = Camera.main.ScreenToWorldPoint(
                    new Vector3(bottomScreen.x, bottomScreen.y, hud.planeDistance + 1f)).y;
        }
        if (leftScreen.x > Camera.main.WorldToScreenPoint(inputPosition).x)
        {
            newPosition.x = Camera.main.ScreenToWorldPoint(
                    new Vector3(leftScreen.x, leftScreen.y, hud.planeDistance + 1f)).x;
        }
        if (rightScreen.x < Camera.main.WorldToScreenPoint(inputPosition).x)
        {
            newPosition.x = Camera.main.ScreenToWorldPoint(
                    new Vector3(rightScreen.x, rightScreen.y, hud.planeDistance + 1f)).x;

        }
        return newPosition;
    }

    /// <summary>
    /// Arc height is 4.5 plus any rise needed to reach the target, e.g. target Y 6 and ball Y 2
    /// gives 4 + 4.5 = 8.5; a target at or below the ball gives 4.5.
    /// </summary>
    public float AdjustHeightTrajectory(Transform target)
    {
        if (target.position.y > BallPosition.y)
        {
          return (target.position.y - BallPosition.y) + 4.5f;
        }

        return 4.5f;
    }

    public bool HasTargetBall()
    {
        return targetBall != null;
    }

    /// <summary>
    /// Treats the Z distance to the target like the flick's vertical rise and follows the flick's
    /// slope to get X: a flick of dx 1, dy 2 has slope 2, so a Z distance of 10 lands 5 units right
    /// of the ball. A straight-up flick gives an infinite slope and so no X offset. The result is
    /// clamped to the two X limits, and Y and Z come from the target.
    /// </summary>
    public void SetTargetPosition(Vector3 targetPosition, Vector3 leftXLimitPosition, Vector3 rightXLimitPosition)
    {
        float distZ = targetPosition.z - BallPosition.z; // Distance from ball position to target position Z

        // Relation between y and x position on flick vector
        // This allow us to know the x position when y changes
        float relBetweenYX = FlickDistanceVector.y / FlickDistanceVector.x; 

        // X position of the target in relation to the flick vector
        float posX = (distZ / relBetweenYX) + BallPosition.x;

        // Adjust x position accordingly to limits
        if (posX < leftXLimitPosition.x)
        {
            posX = leftXLimitPosition.x;
        }
        else if (posX > rightXLimitPosition.x)
        {
            posX = rightXLimitPosition.x;
        }

        targetYZ = new Vector3(posX, targetPosition.y, targetPosition.z);
    }
}

/// <summary>
/// Reads touches each frame and feeds them through FlickData slots to pick, drag and throw balls.
/// </summary>
public class FlickDetector : MonoBehaviour
{
    /// <summary>
    /// Indexed by fingerId; touches with a fingerId of touchCount or more are ignored.
    /// </summary>
    private FlickData[] _flickData;
    public int touchCount = 5;

    public BallManager ballManager;
    public HoopMachine machine;
    public BallDetector detector;

    public Canvas hud;
    public Transform topLimit;
    public Transform bottomLimit;
    public Transform leftLimit;
    public Transform rightLimit;
    public Transform leftXLimit;
    public Transform rightXLimit;
    public Transform target;

    public float maxTime;
    public float minDistance;
    public float holdDelay;
    public float moveSpeed;
    
    /// <summary>
    /// Marks the picked ball as held so FindNearestBall skips it for other fingers; during a combo
    /// streak the ball is worth 3 and shows its effect.
    /// </summary>
    void OnInputClick(FlickData data)
    {
        if (data.targetBall == null) {
            return;
        }

        data.targetBall.IsHeld = true;
        if(detector.IsComboStreak)
        {
            data.targetBall.Score = 3;
            data.targetBall.ActivateEffect();
        }
    }
    
    void OnInputHold(FlickData data, Vector3 updatePosition)
    {
        if (data == null || !data.HasTargetBall())
        {
            return;
        }

        MoveBallTowardsTouchPosition(data);
        // A new delayed coroutine starts on every hold frame, each resetting the start point once
        // its delay ends.
        StartCoroutine(GetDelayPosition(data, updatePosition));
    }

    bool IsInvalidFlick(FlickData flickData)
    {
        // Too short, too slow or not upward each reject the flick.
        bool isTooShort = (flickData.flickDistance < minDistance);
        bool isTooSlow = (flickData.flickTime > maxTime);

        return isTooShort || isTooSlow || !flickData.IsUpwardFlick;
    }

    void OnInputRelease(FlickData flickData, Vector3 inputPosition)
    {             
        if(flickData == null || !flickData.HasTargetBall()) 
        {
            return;
        }

        // End data must be set before IsInvalidFlick, which reads the computed distance and time.
        flickData.SetEndData(inputPosition, Time.time);
        // Clearing IsHeld stops still-pending GetDelayPosition coroutines from moving this flick's
        // start point.
        flickData.targetBall.IsHeld = false;

        if (IsInvalidFlick(flickData))
        {
            // A rejected flick leaves the ball where it was dropped, unthrown and free to be
            // picked again.
            flickData.targetBall.DeactivateEffect();
        }
        else
        {
            flickData.SetTargetPosition(target.position, leftXLimit.position, rightXLimit.position);
            float height = flickData.AdjustHeightTrajectory(target);
            flickData.targetBall.IsThrown = true;
            flickData.targetBall.ShootBall(flickData.targetYZ, height);
        }
    }

    /// <summary>
    /// Returns the closest ball that is neither held nor thrown, or null if there is none.
    /// </summary>
    Ball FindNearestBall(Vector3 touchPosition) 
    {   
        Ball filteredBall = null;

        float minDist = float.MaxValue;

        foreach (Ball ball in ballManager.balls)
        {
            if (ball.IsHeld)
            {
                continue;
            }

            if (ball.IsThrown)
            {
                continue;
            }

            Vector3 targetVector = ball.transform.position - touchPosition;
            float newDist = targetVector.sqrMagnitude;

            // The strict comparison keeps the earlier ball when two are equally far.
            if (newDist < minDist)
            {
                minDist = newDist;
                filteredBall = ball;
            }
        }

        return filteredBall;
    }

    void MoveBallTowardsTouchPosition(FlickData data)
    {
        Vector3 newPosition = data.ApplyLimits(topLimit, bottomLimit, leftLimit, rightLimit, hud);
        // Moves at most moveSpeed × deltaTime per frame, so the ball eases toward the touch
        // instead of jumping.
        data.BallPosition = Vector3.MoveTowards(data.BallPosition, newPosition, moveSpeed * Time.deltaTime);
    }

    IEnumerator GetDelayPosition(FlickData data, Vector3 inputPosition)
    { 
        yield return new WaitForSeconds(holdDelay);

        // Skips the update if the ball was released or lost during the wait.
        if(data.HasTargetBall() && data.targetBall.IsHeld)
        {
            data.SetStartData(inputPosition, Time.time);
        }
    }

    void Start()
    {
        // Size is read once here, so touchCount changes after Start have no effect.
        _flickData = new FlickData[touchCount];
    }

    /// <summary>
    /// Projects a screen point onto the plane one unit beyond the HUD's plane distance.
    /// </summary>
    Vector3 GetInputToWorldPos(Vector3 inputPosition)
    {
        // Approximate to plane zero or screen depth
        Vector3 pos = new Vector3(inputPosition.x, inputPosition.y, hud.planeDistance + 1f);
        return Camera.main.ScreenToWorldPoint(pos); 
    }

    void Update()
    {
        // Touches are ignored until the machine starts and while no balls remain.
        if (machine.IsStarted && !ballManager.IsEmpty)
        {
            if (Input.touchCount > 0)
            {
                var fingers = Input.touches;

                foreach (Touch t in fingers)
                {
                    var inputPosition = GetInputToWorldPos(t.position);

                    switch (t.phase)
                    {
                        case TouchPhase.Began:
                            if (_flickData.Length <= t.fingerId)
                            {
                                break;
                            }

                            var ball = FindNearestBall(inputPosition);
                            // A slot is stored even when no ball was found; the hold and release
                            // handlers then return early.
                            _flickData[t.fingerId] = new FlickData(ball, inputPosition, Time.time);

                            OnInputClick(_flickData[t.fingerId]);
                            break;

                        case TouchPhase.Moved:
                        case TouchPhase.Stationary:
                            if (_flickData.Length <= t.fingerId)
                            {
                                break;
                            }

                            // An exception from one touch is discarded so the other touches in
                            // this frame are still handled.
                            try
                            {
                                OnInputHold(_flickData[t.fingerId], inputPosition);
                            }
                            catch (System.Exception) { }

                            break;

                        case TouchPhase.Ended:
                            if (_flickData.Length <= t.fingerId)
                            {
                                break;
                            }

                            try
                            {
                                OnInputRelease(_flickData[t.fingerId], inputPosition);
                            }
                            catch (System.Exception) { }

                            break;
                    }
                }         
            }
        }
    }
}
