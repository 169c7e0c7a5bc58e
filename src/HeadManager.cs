/*
 * Turns the current input source into the shared tilt values every physics step. FixedUpdate fills
 * Variables.eulerRealTracker from the head object, the calibrated body tracker or the platform's
 * foot weights, depending on mode. It then derives the signed angleTracker, the forward-bend
 * prompt and the smoothed horizontalAxe. CalibrationTracker sets the offset subtracted from each
 * Back mode sample; until it runs that offset is zero and raw tracker angles are used.
 */
using UnityEngine;
using LorreNix.PlatformPackage.StaticVR;

public class HeadManager : MonoBehaviour
{
    [SerializeField] GameObject _head;
    [SerializeField] GameObject _tracker;
    [SerializeField] GameObject _standStraight;

    [SerializeField] AnimationCurve _attractionCurve = null;

    Vector3 _originalRotation = Vector3.zero;

    void Awake()
    {
    }

    void Start()
    {
    }

    public void CalibrationTracker()
    {
        if (Variables.mode == Variables.Mode.Back)
        {
            // Euler x and z come back in 0 to 360; values of 180 or more are shifted down by 360
            // so the stored offset is signed, e.g. 350 becomes -10.
            _originalRotation = _tracker.transform.rotation.eulerAngles;
            float z = _originalRotation.z;

            if (_originalRotation.z >= 180f)
                z = _originalRotation.z - 360f;

            float x = _originalRotation.x;

            if (_originalRotation.x >= 180f)
                x = _originalRotation.x - 360f;

            _originalRotation = new Vector3(x, _originalRotation.y, z);
        }
    }

    void FixedUpdate()
    {
        switch (Variables.mode)
        {
            case Variables.Mode.Head:
                // The head roll is mirrored as 360 - z; after the wrap and negation further down,
                // a head z of 10 ends as an angleTracker of 10.
                Variables.eulerRealTracker = new Vector3(_head.transform.rotation.eulerAngles.x, _head.transform.rotation.eulerAngles.y, 360 - _head.transform.rotation.eulerAngles.z);
                break;
            case Variables.Mode.Back:
                Variables.eulerRealTracker = _tracker.transform.rotation.eulerAngles - _originalRotation;
                break;
            case Variables.Mode.Feet:
                var leftWeight = StaticVR_Manager.Input.GetLeftWeight(true);
                var rightWeight = StaticVR_Manager.Input.GetRightWeight(true);
                // With no weight on the platform the tilt is zero, and no lean angle is read.
                if (leftWeight + rightWeight <= 0)
                {
                    Variables.eulerRealTracker = Vector3.zero;
                    break;
                }
                // A total weight from 0 to 10 maps linearly to 0 to 1, so a light load fades the
                // tilt in: a total of 5 halves it, and 10 or more keeps it whole.
                var weightRatio = Mathf.Clamp01(Mathf.InverseLerp(0f, 10f, leftWeight + rightWeight));

                var value = PlatformInputHandler.GetLeanAngles(Variables.patientHeight).x;

                var modifier = new AttractionModifier<float>(0, new CurveFloatAttracter(_attractionCurve, 8, false));
                value = modifier.ComputeAttractedPoint(value);

                // A NaN from the lean or attraction step is replaced by zero so it cannot spread
                // into angleTracker and horizontalAxe.
                if(float.IsNaN(value))
                {
                    value = 0;
                }

                Variables.eulerRealTracker = new Vector3(
                    0,
                    0,
                    value * weightRatio
                    );
                break;
            default:
                break;
        }

        // Only in Back mode: x is made signed and negated, so a tracker x of 340 becomes 20 and
        // shows the prompt when that exceeds limitBendForward.
        bool isBackBendTooMuch = Variables.mode == Variables.Mode.Back && -(Variables.eulerRealTracker.x >= 180 ? Variables.eulerRealTracker.x - 360 : Variables.eulerRealTracker.x) > Variables.limitBendForward;

        _standStraight.SetActive(isBackBendTooMuch);


        float z = Variables.eulerRealTracker.z >= 180 ? Variables.eulerRealTracker.z - 360 : Variables.eulerRealTracker.z;
        z = -z;

        // angleTracker is stored before the snap below, so the gauge still shows small angles that
        // the plane ignores.
        Variables.angleTracker = z;

        // The steering range widens by the last door's amplitude in either direction; with
        // maxBackAngle 30 and lastDoorAmplitude -10, a z of 10 gives 10 / 40 = 0.25.
        float maxAngleFixed = Variables.maxBackAngle + Mathf.Abs(Variables.lastDoorAmplitude);
        float tiltRatio = Mathf.Clamp(z / maxAngleFixed, -1, 1);

        float speedPlane = Variables.speedPlane;

        if (Variables.mode == Variables.Mode.Feet)
        {
            speedPlane *= 2.5f;
        }

        // Angles within the mode's snap threshold count as level and pull the plane back toward
        // center.
        float snapAngle = Variables.mode == Variables.Mode.Feet ? Variables.valSnapFeet : Variables.valSnap;

        if (Mathf.Abs(z) <= snapAngle)
        {
            z = 0;
            tiltRatio = 0;
        }

        // horizontalAxe eases toward the target by coefLerp * speedPlane each step; the target is
        // scaled by maxAngleFixed / maxBackAngle, so at full tilt it can exceed limitHorizontal
        // (by 40 / 30 in the example above).
        Variables.horizontalAxe = Mathf.Lerp(Variables.horizontalAxe, tiltRatio * Variables.limitHorizontal * (maxAngleFixed / Variables.maxBackAngle), Variables.coefLerp * speedPlane);

    }
}
