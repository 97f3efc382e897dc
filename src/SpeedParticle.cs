/*
 * Speed lines for the level change: a particle system that sits on a target, turned with it, and
 * emits until StopEmitting.
 */
using UnityEngine;
using GarnoNo;

public class SpeedParticle : RGMonoBehaviour
{
    private Transform target;

    public void StartEmitting(Transform target)
    {
        this.target = target;
        FollowTarget();
        particleSystem.Play();
    }

    public void StopEmitting()
    {
        target = null;
        particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    }

    private void LateUpdate()
    {
        if (target != null)
        {
            FollowTarget();
        }
    }

    private void FollowTarget()
    {
        transform.position = target.position;
        transform.rotation = target.rotation;
    }
}
