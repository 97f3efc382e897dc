/*
 * Pooled wrapper around a HingeJoint2D. AttachToJoint connects it to a car body, DetachFromJoint
 * deactivates it, and CleanUp clears the connected body.
 */
using UnityEngine;
using GarnoNo;

public class PinJoint : PoolableObject
{
    HingeJoint2D _pinJoint;

    protected HingeJoint2D pinJoint
    {
        get
        {
            // Fetched on first use and then cached.
            return _pinJoint ?? (_pinJoint = GetComponent<HingeJoint2D>());
        }
    }

    public override void CleanUp()
    {
        pinJoint.connectedBody = null;
    }

    public override void Init()
    {
    }

    public void AttachToJoint(Rigidbody2D carBody)
    {
        pinJoint.connectedBody = carBody;
    }

    public void DetachFromJoint()
    {
        Deactivate();
    }
}
