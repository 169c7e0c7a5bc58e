/*
 * Re-aligns a camera rig so that this component's transform faces a chosen horizontal direction
 * and stands on a chosen origin point. It runs at start if enabled, when called from code, and
 * when the C key or joystick button 7 is pressed. Recenter first turns the rig about the vertical
 * axis, then places it using its offset from this transform plus the origin point, and only then
 * invokes recenterCallbacks. The vertical position either follows that offset or uses this
 * transform's height recorded in Awake.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LorreNix.Recenter
{
    public class RecenterManager : MonoBehaviour
    {
        public enum PointOptions { Transform, Vector3 };
        [SerializeField]
        [Tooltip("The rotation and the position of the camera rig will be changed")]
        Transform _cameraRig = null;
        [SerializeField]
        [Tooltip("True if you want to recenter at start")]
        bool _recenterAtStart = true;
        [SerializeField]
        [Tooltip("True if you want to recenter at the head, false at the feet")]
        bool _recenterAtHead;
        [SerializeField]
        [Tooltip("Whether transform or vector to use as a origin point")]
        PointOptions _optionPoint = PointOptions.Transform;
        [SerializeField]
        [Tooltip("Point where the camera will be")]
        Transform _originPoint = null;
        [SerializeField]
        [Tooltip("Point where the camera will be (with Vector3) ")]
        Vector3 _originPointVector = Vector3.zero;
        [SerializeField]
        [Tooltip("Vector2 representing the forward the camera should have. (x, z)")]
        Vector2 _direction = new Vector2(0, 1f);

        public UnityEvent recenterCallbacks;
        /// <summary>
        /// Captured in Awake, before any recenter has moved the rig, and used as the rig height in
        /// feet mode.
        /// </summary>
        Vector3 _originalPosition = Vector3.zero;

        private void Awake()
        {
            _originalPosition = transform.position;
        }

        private void Start()
        {
            if (_recenterAtStart)
            {
                Recenter();
            }
        }

        private void Update()
        {
            // Checked every frame; either input triggers the same Recenter that code callers use.
            if(Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown("joystick button 7"))
            {
                Recenter();
            }
        }

        public void Recenter()
        {
            Vector3 originPoint;
            if (_optionPoint == PointOptions.Transform)
            {
                // A missing Transform falls back to the world origin.
                originPoint = _originPoint == null ? Vector3.zero : _originPoint.position;
            }
            else
            {
                originPoint = _originPointVector;
            }

            // The Inspector Vector2 is read as (x, z) on the ground plane.
            Vector3 direction = new Vector3(_direction.x, 0, _direction.y);
            // Yaw from the rig's forward to this transform's forward flattened onto the ground; if
            // this transform looks 30 degrees clockwise of the rig, the rig's forward becomes
            // direction turned by -30 degrees, which leaves this transform facing along direction.
            float angle = Vector3.SignedAngle(_cameraRig.forward, new Vector3(transform.forward.x, 0, transform.forward.z), Vector3.up);
            _cameraRig.forward = Quaternion.Euler(0, -angle, 0) * direction;

            // Taken after the rotation, so it reflects where this transform now sits relative to
            // the rig.
            Vector3 difference = _cameraRig.position - transform.position;
            if (_recenterAtHead)
            {
                _cameraRig.position = new Vector3(difference.x, difference.y, difference.z);
            }
            else
            {
                // Feet mode drops the vertical offset and uses the height recorded in Awake
                // instead.
                _cameraRig.position = new Vector3(difference.x, _originalPosition.y, difference.z);
            }
            // Adding the origin brings this transform onto originPoint, provided it keeps its
            // offset from the rig while the rig moves.
            _cameraRig.position += originPoint;
            recenterCallbacks.Invoke();
        }
    }
}
