/*
 * Jitters a transform's local position around the spot it held when enabled. StartShake sets a
 * countdown. Each Update while the countdown runs places the transform at a random point within
 * shakeAmount of that rest position, and returns it exactly there once the countdown ends.
 */
using UnityEngine;

namespace GarnoNo
{
    public class Shake : MonoBehaviour
    {

        // Transform of the camera to shake. Grabs the gameObject's transform
        // if null.
        public Transform camTransform;

        // How long the object should shake for.
        public float shakeDuration = 0f;

        // Amplitude of the shake. A larger value shakes the camera harder.
        public float shakeAmount = 0.7f;
        public float decreaseFactor = 1.0f;
        private float shakeTime;

        public bool IsUnscaled = true;

        public bool WillShakeDampen = false;

        Vector3 originalPos;

        void Awake()
        {
            if (camTransform == null)
            {
                camTransform = GetComponent(typeof(Transform)) as Transform;
            }
        }

        void OnEnable()
        {
            // The rest position is captured on enable, and the transform is reset to it every idle
            // frame.
            originalPos = camTransform.localPosition;
        }

        void Update()
        {
            if (Input.GetKeyDown( KeyCode.U))
            {
                StartShake(3);
            }
            
            if (shakeDuration > 0)
            {
                float amount = shakeAmount;
                if (WillShakeDampen)
                {
                    // With dampening, amplitude fades linearly with the time left: StartShake(2)
                    // with amount 0.7 gives 0.35 after one second.
                    float ratio = shakeDuration / shakeTime;
                    amount = Mathf.Lerp(0, shakeAmount, ratio);
                }
                camTransform.localPosition = originalPos + Random.insideUnitSphere * amount;

                // Unscaled time keeps the shake running while Time.timeScale is 0; a
                // decreaseFactor of 2 ends it in half the time.
                shakeDuration -= (IsUnscaled ? Time.unscaledDeltaTime : Time.deltaTime) * decreaseFactor;
            }
            else
            {
                shakeDuration = 0f;
                camTransform.localPosition = originalPos;
            }
        }

        public void StartShake(float duration)
        {
            shakeDuration = shakeTime =  duration;
        }
    }
}
