/*
 * Moves the body along its parent's local x axis, from a start point offset from the camera to an
 * end point offset the other way, over a configured time. Each frame, Update records the body's y
 * and z and rebuilds both points from the camera's current position. LateUpdate then advances the
 * body, so the path follows the camera. Move resets the body to the start and begins travel.
 * Reaching the end calls Stop, and while stopped the body is pinned back to the start every frame.
 */
using UnityEngine;

public class CelestialBody : MonoBehaviour
{
    static float SECONDS_IN_A_MINUTE = 60;


    [Header("Camera")]
    public Transform cameraTransform;
    public float speed;

    [Header("Points")]
    public float starterPoint = -36f;
    public float endPoint = 36f;
    [SerializeField]
    private Vector3 cameraRightBound = Vector3.zero;
    [SerializeField]
    private Vector3 cameraLeftBound = Vector3.zero;

    [Header("Movement")]
    public float timeToTheEndInMinutes = 2f;
    private float multiplierSpeed = 0.857f;

    [Header("State")]
    public bool isMoving;
    private float bodyY;
    private float bodyZ;

    private Vector3 tempVector = Vector3.zero;

    // Start is called before the first frame update
    void Start()
    {
        GetBodyAxis();
        // With the default 2 minutes this is (60 / 120) * 0.857, about 0.43 units per second. It
        // is computed only here, so later edits to timeToTheEndInMinutes have no effect.
        speed = CalculateSpeed(ConvertMinutesToSeconds((float)timeToTheEndInMinutes));
    }

    // Update is called once per frame
    void Update()
    {
        GetBodyAxis();
        GetCurrentBounds();
    }

    private void LateUpdate()
    {
        Movement();
    }

    public void Move()
    {
        isMoving = true;
        ResetToStartPosition();
    }

    public void Stop()
    {
        isMoving = false;
    }

    public void Movement()
    {
        if (isMoving == true)
        {
            

            tempVector = transform.localPosition;
            tempVector.x += speed * Time.deltaTime;
            transform.localPosition = tempVector;

            if (this.transform.localPosition.x >= cameraLeftBound.x)
            {
                Stop();
            }
        }
        else
        {
            ResetToStartPosition();
        }
    }

    private void ResetToStartPosition()
    {
        cameraRightBound.y = bodyY;
        cameraRightBound.z = bodyZ;
        transform.localPosition = cameraRightBound;
    }

    private void GetBodyAxis()
    {
        bodyY = transform.localPosition.y;
        bodyZ = transform.localPosition.z;
    }

    private void GetCurrentBounds()
    {
        cameraRightBound = cameraTransform.position;
        cameraRightBound.x += starterPoint;

        cameraLeftBound = cameraTransform.position;
        cameraLeftBound.y = bodyY;
        cameraLeftBound.z = bodyZ;
        cameraLeftBound.x += endPoint;

        // The object needs a parent transform, because both points are converted into its local
        // space to compare with localPosition.
        cameraRightBound = transform.parent.InverseTransformPoint(cameraRightBound);
        cameraLeftBound = transform.parent.InverseTransformPoint(cameraLeftBound);
    }

    private float CalculateSpeed(float seconds)
    {
        return (SECONDS_IN_A_MINUTE / seconds) * multiplierSpeed;
    }

    private float ConvertMinutesToSeconds(float minutes)
    {
        return minutes * SECONDS_IN_A_MINUTE;
    }
}
