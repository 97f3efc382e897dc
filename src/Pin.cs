using UnityEngine;
using System.Collections;
using GarnoNo;
using System.Collections.Generic;

/// <summary>
/// A pin that ropes attach to. It fades between an enabled white and a dimmed colour, bounces when
/// a rope connects, and keeps one pooled PinJoint per car index, so several cars can hang from the
/// same pin. Start builds the joint map and dims the pin, so AttachToJoint and DetachFromJoint need
/// Start to have run first.
/// </summary>
public class Pin : RGMonoBehaviour
{
    Dictionary<int, PinJoint> connectedPins;

    private void Start()
    {
        connectedPins = new Dictionary<int, PinJoint>();
        Disable();
    }

    public void Enable()
    {
        ChangeColor(Color.white, iTween.EaseType.easeInSine);
    }

    public void Disable()
    {
        // Keeps the current hue but sets value 0.5 and saturation 0.2.
        ColorHSV disabledColor = new ColorHSV(spriteRenderer.color);
        disabledColor.v = .5f;
        disabledColor.s = .2f;
        ChangeColor(disabledColor, iTween.EaseType.easeOutSine);
    }

    void ChangeColor(Color color, iTween.EaseType easeType = iTween.EaseType.easeInSine)
    {
        // Stopping the named tween first lets a new colour change take over instead of running
        // alongside an older one.
        iTween.StopByName(gameObject, "PinHighlightAnim");
        iTween.ValueTo(gameObject, new Hashtable() {{"name", "PinHighlightAnim"}, {"from", spriteRenderer.color}, {"to", color}, {"time", .12f}, { "easetype", easeType }, {"onUpdate", "UpdateColor" }});
    }

    void UpdateColor(Color newColor)
    {
        spriteRenderer.color = newColor;
    }

    public void RopeConnected()
    {
        iTween.StopByName(gameObject, "PinConnectionAnimation");
        // Jumps to 1.2x and eases elastically back to 1 on x and y over 1 s. The named stop
        // restarts the bounce if it is triggered again.
        gameObject.transform.localScale = Vector3.one*1.2f;
        iTween.ScaleTo(gameObject, new Hashtable() {{"name", "PinConnectionAnimation"}, {"x", 1f}, {"y", 1f}, {"time", 1f}, { "easetype", iTween.EaseType.easeOutElastic }});
    }

    public void AttachToJoint(int carIndex, Rigidbody2D carBody)
    {
        // A second attach for the same car index is ignored, so each car has at most one joint per
        // pin.
        if (connectedPins.ContainsKey(carIndex))
            return;

        PinJoint joint = ObjectPooler.Instance.GetPooledObject<PinJoint>();
        joint.transform.SetParent(transform);
        joint.transform.localPosition = Vector3.zero;
        
        joint.AttachToJoint(carBody);

        connectedPins[carIndex] = joint;
    }

    /// <summary>
    /// Unknown indices and null entries return early. Otherwise the joint is deactivated and its
    /// entry removed, so the same car can attach again later.
    /// </summary>
    public void DetachFromJoint(int carIndex)
    {
        if (!connectedPins.ContainsKey(carIndex))
            return;

        PinJoint joint = connectedPins[carIndex];

        if (joint == null)
            return;

        joint.DetachFromJoint();

        connectedPins.Remove(carIndex);
    }
}
