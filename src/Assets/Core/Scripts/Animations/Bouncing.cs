/*
 * Moves the object along a fixed axis as a body under constant acceleration. It applies position =
 * -0.5·a·t² + v·t + p0, measured from the last launch or bounce. When the position crosses a
 * limit, it recomputes launch speed and start point so the next arc peaks at the previous peak
 * scaled by bounciness. Motion stops once a peak is small enough.
 */
using UnityEngine;

public class Bouncing : MonoBehaviour_CustomBase
{
	public float initialSpeed;
	public float initialPosition;
	public Vector3 bouncingAxis;
	public float bouncingPositionLimit;

    // out :
    protected float position;

    #region Optionnal :

    /// <summary>
    /// Acceleration toward lower positions; with the default, the position falls as time passes.
    /// </summary>
    public float acceleration = 9.81f;

    public float bounciness = 1.0f;

    /// <summary>
    /// When true, a bounce occurs on dropping below bouncingPositionLimit; when false, on rising
    /// above it.
    /// </summary>
    public bool bounceUnderLimit = true;

    /// <summary>
    /// A bounce whose scaled peak has an absolute value at or below this stops the movement.
    /// </summary>
    public float bounceLimitToStopMovement = 0.1f;

    public bool startMoveAtStart = false; 
    #endregion

    #region Private Members
    protected float animationStartingTime;
    #endregion

    #region MonoBehaviour Callbacks

    /// <summary>
    /// The component stays disabled until StartMove enables it, unless it is set to move at start.
    /// </summary>
    public void Awake()
    {
        if (!startMoveAtStart)
            enabled = false;
    }

    public void Start()
    {
        if (startMoveAtStart)
            animationStartingTime = Time.time;
    }
    #endregion

    /// <summary>
    /// Relaunches from the current computed position, so a moving object can be kicked again
    /// without jumping.
    /// </summary>
    public void StartMove(float startSpeed = 0.0f)
    {
        StartMove(startSpeed, position);
    }

    public void StartMove(float startSpeed, float startPosition)
    {
        animationStartingTime = Time.time;
        initialSpeed = startSpeed;
        initialPosition = startPosition;
        enabled = true;
    }

    protected void Update()
    {
        float deltaTime = Time.time - animationStartingTime;
        // Time is measured from animationStartingTime, which each bounce resets, so every arc is
        // its own parabola.
        position = - 0.5f * acceleration * deltaTime * deltaTime + initialSpeed * deltaTime + initialPosition;

        if ((bounceUnderLimit && position < bouncingPositionLimit) || (!bounceUnderLimit && position > bouncingPositionLimit))
        {
            animationStartingTime = Time.time;

            // isoler la position initiale : 
            {
                // The vertex formula -(b² - 4ac)/(4a) gives the peak of the arc just finished. For
                // example, acceleration 9.81, speed 0, start 2 gives a = -4.905 and a peak of 2;
                // with bounciness 0.5, the next peak is 1.
                float a = -0.5f * acceleration;
                float b = initialSpeed;
                float c = initialPosition;

                if (a != 0)
                {
                    // calcul du sommet de la parabole : 
                    float calculatedBouncingPositionLimit =
                            -(b * b - 4.0f * a * c)
                            / (4.0f * a)
                            * bounciness;

                    if (Mathf.Abs(calculatedBouncingPositionLimit) > Mathf.Abs(bounceLimitToStopMovement))
                    {
                        // recalcul des equations param√©triques : 
                        initialPosition = bouncingPositionLimit;
                        // This solves peak = p0 - v²/(4a) for v. In the example, v = sqrt(19.62 ·
                        // 1) ≈ 4.43, which rises from 0 back to a height of 1.
                        initialSpeed = -Mathf.Sign(a) * Mathf.Sqrt(-4.0f * a * (calculatedBouncingPositionLimit - initialPosition));

                        // If the new speed points in the direction of the acceleration term, the
                        // next arc would not lift away from the limit, so the motion ends.
                        if (Mathf.Sign(a) == Mathf.Sign(initialSpeed))
                        {
                            Debug.Log("Stop Boucing 3");
                            enabled = false;
                            position = 0;
                        }
                    }
                    else
                    {
                        Debug.Log("Stop Boucing 1");
                        enabled = false;
                        position = 0;
                    }

                }
                else
                {
                    Debug.Log("Stop Boucing 2");
                    enabled = false;
                    position = 0;
                }


            }
        }

        // On l'applique :
        _transform.localPosition = bouncingAxis * position;
    }
}
