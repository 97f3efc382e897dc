/*
 * Drives a screen-space joystick from the primary mouse button or touch. A press moves the base
 * and head under the pointer and records StartPosition. While the button is held,
 * HandleJoystickHead maps the pointer offset to Horizontal and Vertical with a length of at most
 * 1, dragging the base along when the pointer goes far. On release, the last reading decays to
 * zero in HandleSmoothing, and both images show only while the joystick is held.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo {
    public class OnScreenJoystick : MonoBehaviour {
        public Image JoystickHead;
        
        public bool IsJoystickEnabled = true;
        public float MovementRange = 50;
        [Range(1,5)]
        public float JoystickFollowRate = 1.5f;
        public Vector2 StartPosition;
        
        private RectTransform _rt;
        
        private RectTransform rt {
            get {
                if (_rt == null) {
                    _rt = GetComponent<RectTransform>();
                }
                return _rt;
            }
        }

        /// <summary>
        /// True from the press until the button is released.
        /// </summary>
        public bool IsJoystickActive;

        public bool IsSmoothing;
        /// <summary>
        /// Raw values are the live reading and drop to 0 on release; Horizontal and Vertical also
        /// carry the smoothed decay.
        /// </summary>
        public float HorizontalRaw;
        public float VerticalRaw;
        public float Horizontal;
        public float Vertical;
        
        public Vector2 LastReading = Vector2.zero;
        public float SmoothingSpeed = 1;

        // Start is called before the first frame update
        void Start() {
        }

        // Update is called once per frame
        void Update() {
            if (IsJoystickEnabled) {
                ProcessJoystick();
            }
        }

        private void ProcessJoystick() {
            // On a press the base jumps under the pointer, so this frame's head offset is zero.
            if (Input.GetMouseButtonDown(0)) {
                IsJoystickActive = true;
                HandleInput();
            }

            // Release
            if (!Input.GetMouseButton(0) && IsJoystickActive) {
                // Released: the last raw reading becomes the starting point for smoothing.
                IsJoystickActive = false;
                IsSmoothing = true;
                
                LastReading = new Vector2(HorizontalRaw, VerticalRaw);
                HorizontalRaw = VerticalRaw = 0;
                
                
            }

            if (IsJoystickActive) {
                HandleJoystickHead();
            }
            else {
                HandleSmoothing();
            }

            // The base and head are hidden whenever the joystick is not held.
            var image = GetComponent<Image>();
            var status = IsJoystickActive;
            JoystickHead.enabled = status;
            image.enabled = status;
        }

        private void HandleSmoothing() {
            if (IsSmoothing) {
                // Each frame moves a fraction PlayerDeltaTime*SmoothingSpeed toward zero; at speed
                // 1 and 0.016 s per frame, about 98.4% of the value remains.
                LastReading = Vector2.Lerp(LastReading,Vector2.zero, TimeManager.PlayerDeltaTime * SmoothingSpeed);
                // Snaps to zero once both axes are under 0.01, so the decay ends.
                if (Mathf.Abs(LastReading.x) < 0.01f && Mathf.Abs(LastReading.y) < 0.01f) {
                    IsSmoothing = false;
                    LastReading = Vector2.zero;
                }

                Horizontal = LastReading.x;
                Vertical = LastReading.y;
            }
        }

        private void HandleJoystickHead() {
            var sqrMovementRange = MovementRange * MovementRange;
            var currentMousePosition = Input.mousePosition.xy();
            var finalPosition = currentMousePosition - StartPosition;
            var finalDirection = finalPosition.normalized;
            
            // If over the limits, put it to the limit
            if (finalPosition.sqrMagnitude > sqrMovementRange) {
                // The follow threshold is MovementRange*JoystickFollowRate, compared as squares:
                // with 50 and 1.5 it is 75 px, or 5625.
                var tuningRange = sqrMovementRange * JoystickFollowRate * JoystickFollowRate;
                
                // if it is really over, move the joystick base along with the pointer.
                if (finalPosition.sqrMagnitude > tuningRange) {
                    // Moves the base so the pointer stays exactly at that threshold: a pointer 100
                    // px out shifts the base by 25 px.
                    var followVector = finalDirection * (finalPosition.magnitude - MovementRange * JoystickFollowRate);
                    rt.position += followVector.xy0();
                    StartPosition = rt.position;
                } 
                
                // The head is clamped to the rim, and the output stays a unit vector.
                finalPosition = finalDirection * MovementRange;
            } else {
                // Inside the range the output scales linearly, so 25 px out of 50 gives a length
                // of 0.5.
                finalDirection *= (finalPosition.magnitude / MovementRange);
            }
            
            HorizontalRaw = Horizontal = finalDirection.x;
            VerticalRaw = Vertical = finalDirection.y;
            
            JoystickHead.transform.localPosition = finalPosition;
        }

        private void HandleInput() {
            var finalPosition = Input.mousePosition;
            
            JoystickHead.transform.position = finalPosition;
            
            rt.position = finalPosition;
            StartPosition = finalPosition;
        }
    }
}
