/*
 * Spawns a burst of pooled rubies that fly from a start point to a target inside this canvas,
 * splitting a total value among them so their values add up to the total. Transform overloads
 * first convert arguments to canvas-local positions through the reference camera. Value-per-ruby
 * overloads turn that rate into a ruby count capped by maxRuby. The final overload then places
 * each ruby, fills its settings and starts its movement. Every ruby gets the handler's
 * OnRubyReach, so listeners added through AddOnRubyReach before spawning are called once per
 * arriving ruby with that ruby's share.
 */
using System;
using GarnoNo.Popup;
using GarnoNo.RubyFlow;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;

namespace GarnoNo
{
    public class RubyFlowHandler : RGMonoBehaviour
    {
        private Camera referenceCamera;
        private Canvas canvas;

        [Header("Testing")]
        public Transform TestFlowStart;
        public Transform Target;

        public UnityAction<double> OnRubyReach;

        [Header("Distorted Movement Settings")]
        public float Time = 0.5f;
        public float DistortionFadeTime = 0.5f;
        public float Speed = 1000f;
        public float DistortionMagnitude = 0.5f;

        [Header("Two Step Movement Settings")]
        public float TwoStepTime = 0.5f;
        public float SpreadTime = .5f;
        public float SpreadMinSpeed = 25f;
        public float SpreadMaxSpeed = 100f;
        public float MoveTime = 1f;
        public iTween.EaseType SpreadEaseType = iTween.EaseType.easeInOutQuart;
        public iTween.EaseType MoveEaseType = iTween.EaseType.easeInOutCubic;

        public ulong SendAmount = 1000;
        public uint RubyAmount = 10;

        private Canvas Canvas
        {
            get {
                // Looks up the Canvas once and caches it for later calls.
                return canvas ?? (canvas = GetComponent<Canvas>());
            }
        }

        private void Update()
        {
        }

        public RubyFlowHandler AddOnRubyReach(UnityAction<double> action)
        {
            // Returns this so calls can be chained with SetReferenceCamera.
            OnRubyReach += action;
            return this;
        }

        /// <summary>
        /// Spawns Ruby particles, which each represent the ruby/crystal amount, depending on first 2 parameters
        /// Can be assigned On Ruby Reach return type by passing the entire Ruby Handler into the On Ruby Reach method
        /// </summary>
        /// <param name="totalValue"></param>
        /// <param name="rubyPerPoint"></param>
        /// <param name="maxRuby"></param>
        /// <param name="pos"></param>
        /// <param name="target"></param>
        public void SpawnRubyFlowDistorted(double totalValue, double rubyPerPoint, uint maxRuby, Transform pos, Transform target)
        {
            SpawnRubyFlowDistorted(totalValue, rubyPerPoint, maxRuby, TransformToScreenPosition(pos), TransformToScreenPosition(target));
        }

        public void SpawnRubyFlowDistorted(double totalValue, double rubyPerPoint, uint maxRuby, Vector2 pos, Vector2 target)
        {
            double variableAmount = VariableRubyAmount(totalValue, rubyPerPoint);
            // For example, 25 total at 5 per point gives 5 rubies, and with maxRuby 3 it becomes
            // 3. The uint cast truncates, so 4.9 becomes 4.
            uint amount = (uint)((variableAmount > maxRuby) ? maxRuby : variableAmount);

            SpawnRubyFlowDistorted(totalValue, amount, pos, target);
        }

        public void SpawnRubyFlowDistorted(double totalValue, uint amount, Transform pos, Transform target)
        {
            SpawnRubyFlowDistorted(totalValue, amount, TransformToScreenPosition(pos), TransformToScreenPosition(target));
        }

        public void SpawnRubyFlowDistorted(double totalValue, uint amount, Vector2 pos, Vector2 target)
        {
            float delay = 0f;
            float totalTime = Time;
            // Splits the total evenly, giving the remainder out one each to the first rubies: 23
            // over 5 gives pieceValue 4 and remain 3, so the values are 5, 5, 5, 4, 4, summing to
            // 23.
            double pieceValue = Math.Floor(totalValue / amount);
            uint remain = (uint)(totalValue % amount);
            // Start delays are staggered evenly across Time: with Time 0.5 and 10 rubies each
            // starts 0.05 seconds after the previous one, the last at 0.45.
            float delayIncrease = totalTime / amount;

            for (int i = 0; i < amount; i++)
            {
                Ruby ruby = ObjectPooler.Instance.GetPooledObject<Ruby>();

                // Only rubies the pool actually supplies are placed and advance the delay.
                if (ruby != null)
                {
                    ruby.SetLayerSettings(Canvas.sortingLayerID, Canvas.sortingOrder);
                    // Parenting with worldPositionStays false makes pos and target local to this
                    // handler, matching what TransformToScreenPosition returns.
                    ruby.transform.SetParent(transform, false);
                    ruby.transform.localPosition = pos;
                    ruby.transform.localScale = Vector3.one;
                    ruby.transform.localRotation = Quaternion.identity;
                    ruby.MoveTarget = target;

                    ruby.RubyValue = pieceValue;
                    ruby.RubyValue += (i < remain) ? 1 : 0;

                    ruby.OnRubyReach = OnRubyReach;

                    // Each ruby gets its own settings object with a random distortion direction,
                    // so DistortionDiminishRoutine's changes affect only that ruby.
                    ruby.DistortedMovementSettings = new DistortedMovementSettings
                    {
                        DistortionFadeTime = DistortionFadeTime,
                        Delay = delay,
                        Speed = Speed,
                        DistortionMagnitude = DistortionMagnitude,
                        DistortionDirection = UnityEngine.Random.insideUnitCircle
                    };

                    ruby.DistortedMovement();

                    delay += delayIncrease;
                }
            }
        }

        /// <summary>
        /// Spawns Ruby particles, which each represent the ruby/crystal amount, depending on first 2 parameters
        /// Can be assigned On Ruby Reach return type by passing the entire Ruby Handler into the On Ruby Reach method
        /// </summary>
        /// <param name="totalValue"></param>
        /// <param name="rubyPerPoint"></param>
        /// <param name="maxRuby"></param>
        /// <param name="pos"></param>
        /// <param name="target"></param>
        public void SpawnRubyFlowTwoStep(double totalValue, double rubyPerPoint, uint maxRuby, Transform pos, Transform target)
        {
            SpawnRubyFlowTwoStep(totalValue, rubyPerPoint, maxRuby, TransformToScreenPosition(pos), TransformToScreenPosition(target));
        }

        public void SpawnRubyFlowTwoStep(double totalValue, double rubyPerPoint, uint maxRuby, Vector2 pos, Vector2 target)
        {
            double variableAmount = VariableRubyAmount(totalValue, rubyPerPoint);
            uint amount = (uint)((variableAmount > maxRuby) ? maxRuby : variableAmount);

            SpawnRubyFlowTwoStep(totalValue, amount, pos, target);
        }

        public void SpawnRubyFlowTwoStep(double totalValue, uint amount, Transform pos, Transform target)
        {
            SpawnRubyFlowTwoStep(totalValue, amount, TransformToScreenPosition(pos), TransformToScreenPosition(target));
        }

        public void SpawnRubyFlowTwoStep(double totalValue, uint amount, Vector2 pos, Vector2 target)
        {
            // The two-step path returns early with a warning on zero rubies, before dividing by
            // amount.
            if(amount <= 0)
            {
                Debug.LogWarning("DIVISION BY ZEROOOO");
                return;
            }

            float delay = 0f;
            float totalTime = TwoStepTime;
            double pieceValue = Math.Floor(totalValue / amount);
            // Same split as the distorted path, with remain kept as a double for the comparison
            // below.
            double remain = totalValue % amount;
            float delayIncrease = totalTime / amount;

            for (int i = 0; i < amount; i++)
            {
                Ruby ruby = ObjectPooler.Instance.GetPooledObject<Ruby>();

                if (ruby != null)
                {
                    ruby.SetLayerSettings(Canvas.sortingLayerID, Canvas.sortingOrder);
                    ruby.transform.SetParent(transform, false);
                    ruby.transform.localPosition = pos;
                    ruby.transform.localScale = Vector3.one;
                    ruby.transform.localRotation = Quaternion.identity;
                    ruby.MoveTarget = target;

                    ruby.RubyValue = pieceValue;
                    ruby.RubyValue += (i < remain) ? 1 : 0;

                    ruby.OnRubyReach = OnRubyReach;

                    ruby.TwoStepMovementSettings = new TwoStepMovementSettings
                    {
                        Delay = delay,
                        SpreadTime = SpreadTime,
                        SpreadMinSpeed = SpreadMinSpeed,
                        SpreadMaxSpeed = SpreadMaxSpeed,

                        MoveTime = MoveTime,

                        SpreadDirection = UnityEngine.Random.insideUnitCircle,

                        SpreadEaseType = SpreadEaseType,
                        MoveEaseType = MoveEaseType
                    };

                    ruby.TwoStepMovement();

                    delay += delayIncrease;
                }
            }
        }

        private double VariableRubyAmount(double totalValue, double rubyPerPoint)
        {
            // The floor of 1.1 keeps at least one ruby: after the callers' uint cast, 1.1 becomes
            // 1, so a total smaller than rubyPerPoint still spawns one.
            return Math.Max(totalValue / rubyPerPoint, 1.1d);
        }

        public Vector2 RateToPosition(Vector2 rate)
        {
            // Scales the handler's rect size by a rate, so (0.25, 0) gives a quarter of its width
            // along x.
            Vector2 size = rectTransform.sizeDelta;
            size.x *= rate.x;
            size.y *= rate.y;
            return size;
        }

        public Vector2 TransformToScreenPosition(Transform tr)
        {
            // Normalises the screen point to 0–1, shifts it so the screen centre is 0, then scales
            // by the rect size. On a 1080-wide screen, x 810 becomes 0.75, then 0.25, then 270 for
            // a 1080-wide rect. The reference camera must be set first with SetReferenceCamera.
            Vector2 pos = referenceCamera.WorldToScreenPoint(tr.position).xy();
            pos.x /= Screen.width;
            pos.y /= Screen.height;
            pos -= Vector2.one / 2f;
            return RateToPosition(pos);
        }

        public RubyFlowHandler SetReferenceCamera(Camera cam)
        {
            referenceCamera = cam;
            return this;
        }
    }
}
