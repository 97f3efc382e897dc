/*
 * A pooled sprite that grows from one scale to another, and later fades its colour alpha to zero
 * before going back to the pool; both steps are coroutines the caller starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GarnoNo.Splatter
{
    public class Splatter : PoolableObject
    {
        public override void CleanUp()
        {
        }

        public override void Init()
        {
        }

        void Start()
        {
        }

        public void SetSprite(Sprite sprite)
        {
            spriteRenderer.sprite = sprite;
        }

        public void SetColor(Color color)
        {
            spriteRenderer.color = color;
        }

        public IEnumerator FadeIn(float fadeDuration, Vector3 initialScale, Vector3 endScale)
        {
            float t = 0f;

            while (t < 1f)
            {
                // t advances by the share of the duration passed this frame, so 0.5 seconds at 60
                // fps takes about 30 frames, and the final assignment snaps to the exact end
                // scale. A zero duration makes t infinite and ends after one frame.
                t += Time.deltaTime / fadeDuration;
                transform.localScale = Vector3.Lerp(initialScale, endScale, t);
                yield return null;
            }
            transform.localScale = endScale;

        }

        public IEnumerator FadeOut(float fadeOutStartDelay, float fadeOutDuration)
        {
            yield return new WaitForSeconds(fadeOutStartDelay);
            Color initialColor = spriteRenderer.color;
            Color endColor = initialColor;
            endColor.a = 0f;
            float t = 0f;

            while (t < 1f)
            {
                t += Time.deltaTime / fadeOutDuration;
                spriteRenderer.color = Color.Lerp(initialColor, endColor, t);
                yield return null;
            }
            spriteRenderer.color = endColor;

            Deactivate();
        }
    }
}
