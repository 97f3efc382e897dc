/*
 * Moves one pooled ruby toward MoveTarget in local space along one of two paths, then raises
 * OnRubyReach with its value, scales it to zero and returns it to the pool. The distorted path is
 * a coroutine that steps the position every frame while a second coroutine fades the sideways
 * push. The two-step path chains iTween tweens, each started by the previous one's oncomplete
 * callback. The settings classes carry per-ruby values filled in by the spawner.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace GarnoNo.RubyFlow
{
    [System.Serializable]
    public class DistortedMovementSettings
    {
        public Vector2 DistortionDirection;
        public float DistortionMagnitude = 1f;
        public float DistortionFadeTime = 1f;
        public float Delay;
        public float Speed = 1000f;
    }

    [System.Serializable]
    public class TwoStepMovementSettings
    {
        public float Delay;

        public float SpreadTime = 1f;

        public float SpreadMinSpeed = 25f;

        public float SpreadMaxSpeed = 100f;

        public Vector2 SpreadDirection;

        public iTween.EaseType SpreadEaseType;
        public iTween.EaseType MoveEaseType;

        public float MoveTime = 1f;
    }

    public class Ruby : PoolableObject
    {
        public Vector2 MoveTarget;
        public double RubyValue;

        [Header("Distorted Movement")]
        public DistortedMovementSettings DistortedMovementSettings;

        [Header("Two Step Movement")]
        public TwoStepMovementSettings TwoStepMovementSettings;

        public UnityAction<double> OnRubyReach;

        public void DistortedMovement()
        {
            StartCoroutine(DistortedFlowRoutine());
        }

        public void TwoStepMovement()
        {
            TwoStepFlowRoutine();
        }

        private System.Collections.IEnumerator DistortedFlowRoutine()
        {
            transform.localScale = Vector3.zero;

            yield return new WaitForSeconds(DistortedMovementSettings.Delay);

            transform.localScale = Vector3.one;

            // ScaleFrom with zero pops the ruby in from nothing to the scale of one just set, over
            // 0.1 seconds.
            var ht = iTween.Hash
            (
                "name", "SpreadScale",
                "scale", Vector3.zero,
                "time", 0.1f,
                "easetype", iTween.EaseType.easeInSine
            );

            iTween.ScaleFrom(gameObject, ht);

            StartCoroutine(DistortionDiminishRoutine());

            Vector2 distanceVector = MoveTarget - transform.localPosition.xy();

            // The loop ends once the ruby is within 3 units of the target, comparing squared
            // length with 9.
            while (distanceVector.sqrMagnitude > 3 * 3)
            {
                // Distortion is read each frame, so it weakens as DistortionDiminishRoutine lowers
                // the magnitude.
                Vector2 distortionAmount = DistortedMovementSettings.DistortionDirection.normalized * DistortedMovementSettings.DistortionMagnitude;
                // The step shrinks inside 100 units of the target: at 50 units the factor is 0.5,
                // so at Speed 1000 the straight part of the step is about 1000 × 0.5 / 60 ≈ 8.3
                // units. The fixed 1/60 factor makes this a per-frame step rather than per-second.
                float distanceMagnitude = Mathf.Clamp01(distanceVector.magnitude / 100f);
                Vector2 displacement = (distanceVector.normalized + distortionAmount) * DistortedMovementSettings.Speed * distanceMagnitude * (1 / 60f);
                transform.localPosition += displacement.xy0();

                yield return null;
                distanceVector = MoveTarget - transform.localPosition.xy();
            }

            OnRubyReach?.Invoke(RubyValue);

            FadeOut();
        }

        private IEnumerator DistortionDiminishRoutine()
        {
            float timer = 0f;
            float baseDistortion = DistortedMovementSettings.DistortionMagnitude;
            // Fade times of 0.1 or less skip both the loop and the final reset, leaving the
            // distortion at full strength for the whole flight.
            while (timer < DistortedMovementSettings.DistortionFadeTime && DistortedMovementSettings.DistortionFadeTime > 0.1f)
            {
                float t = timer / DistortedMovementSettings.DistortionFadeTime;
                DistortedMovementSettings.DistortionMagnitude = Mathf.Lerp(baseDistortion, 0f, t);

                timer += TimeManager.DeltaTime;
                yield return null;
            }

            if (DistortedMovementSettings.DistortionFadeTime > 0.1f)
                DistortedMovementSettings.DistortionMagnitude = 0f;
        }

        private void TwoStepFlowRoutine()
        {
            var st = TwoStepMovementSettings;

            // SpreadMinSpeed and SpreadMaxSpeed bound the distance, in local units, that the ruby
            // first drifts from its start along SpreadDirection.
            float spreadDistance = Random.Range(st.SpreadMinSpeed, st.SpreadMaxSpeed);
            Vector2 target = st.SpreadDirection.normalized * spreadDistance;
            target += transform.localPosition.xy();

            var ht = iTween.Hash
            (
                "name", "Spread",
                "x", target.x,
                "y", target.y,
                "islocal", true,
                "time", st.SpreadTime,
                "delay", st.Delay,
                "easetype", st.SpreadEaseType,
                "oncomplete", "OnSpreadComplete",
                "onstart", "OnSpreadStart"
            );

            // iTween calls OnSpreadComplete by name on this object when the spread ends, so that
            // method must keep its name and stay public; it then starts the move to MoveTarget.
            iTween.MoveTo(gameObject, ht);

            ht = iTween.Hash
            (
                "name", "SpreadScale",
                "scale", Vector3.zero,
                "time", st.SpreadTime,
                "delay", st.Delay,
                "easetype", st.SpreadEaseType
            );

            iTween.ScaleFrom(gameObject, ht);
        }

        public void OnSpreadStart()
        {
        }

        public void OnSpreadComplete()
        {
            var st = TwoStepMovementSettings;

            var ht = iTween.Hash
            (
                "name", "TwoStepMove",
                "x", MoveTarget.x,
                "y", MoveTarget.y,
                "islocal", true,
                "time", st.MoveTime,
                "easetype", st.MoveEaseType,
                "oncomplete", "OnMoveComplete"
            );

            iTween.MoveTo(gameObject, ht);
        }

        public void OnMoveComplete()
        {
            OnRubyReach?.Invoke(RubyValue);
            FadeOut();
        }

        private void FadeOut()
        {
            var ht = iTween.Hash
            (
                "name", "FadeOut",
                "time", 0.2f,
                "scale", Vector3.zero,
                "easetype", iTween.EaseType.easeInBack,
                "oncomplete", "OnComplete"
            );

            iTween.ScaleTo(gameObject, ht);
        }

        /// <summary>
        /// Called by name by the FadeOut tween once the ruby has shrunk to zero; returns it to the
        /// pool.
        /// </summary>
        public void OnComplete()
        {
            Deactivate();
        }

        public override void Init()
        {
        }

        public override void CleanUp()
        {
            // Resets state for reuse; clearing OnRubyReach stops a recycled ruby from calling
            // listeners set by an earlier spawn.
            StopParticle();
            transform.localScale = Vector3.one;
            OnRubyReach = null;
        }

        private void StartParticle()
        {
            particleSystem.Clear();
            particleSystem.Play();
        }

        private void StopParticle()
        {
            if (particleSystem != null)
            {
                particleSystem.Stop();
            }
        }

        public void SetLayerSettings(int layerID, int orderlayer)
        {
            // Puts the particle renderer on the canvas's sorting layer and order so its particles
            // draw with that canvas.
            var pr = particleSystem.GetComponent<ParticleSystemRenderer>();
            pr.sortingLayerID = layerID;
            pr.sortingOrder = orderlayer;
        }
    }
}
