using UnityEngine;

/// <summary>
/// Continuous rotation fun.
/// </summary>
[AddComponentMenu("NGUI/Examples/BounceYawRotate")]
public class BounceYawRotate : MonoBehaviour
{
    /// <summary>
    /// Ignore the time scale when performing continuous rotation.
    /// </summary>    

    public bool ignoreTimeScale = false;

    /// <summary>
    /// Speed in rotations per second (or degrees per second if ignoring time scale).
    /// </summary>        

    public Vector3 rotationsPerSecond = new Vector3(0f, 0f, -0.1f);

    public float maxZAngle = 15;

    public float angleDiff;

    public float angleB;
    
    Rigidbody mRb;
    Transform mTrans;

    // Use this for initialization
    void Start ()
    {
        mTrans = transform;
        mRb = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update ()
    {
        if (mRb == null)
        {
            ApplyDelta( ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime );
        }
        angleB = mTrans.eulerAngles.z;
        // With maxZAngle 15, z of 16 to 179 or 181 to 344 counts as past the limit, so the spin
        // reverses and steps back once.
        if ((angleB < 180 && angleB > maxZAngle) || (angleB > 180 && angleB < 360 - maxZAngle))
        {
            rotationsPerSecond.z *= -1;
            // The step back uses the new sign, so the object returns inside the limit rather than
            // carrying on past it.
            ApplyDelta(ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime);
        }
    }
    
    void FixedUpdate ()
    {
        if (mRb != null)
        {
            // A Rigidbody is rotated here instead of in Update, so the physics step drives it.
            ApplyDelta(Time.deltaTime);
        }
    }

    public void ApplyDelta (float delta)
    {
        // rotationsPerSecond is in turns, so -0.1 over a 0.02 second frame is -0.72 degrees.
        delta *= 360f;

        Quaternion rot = Quaternion.Euler(rotationsPerSecond*delta);

        if (mRb == null)
        {
            mTrans.rotation = mTrans.rotation*rot;
        }
        else
        {
            mRb.MoveRotation(mRb.rotation*rot);
        }
    }
}
