/*
 * A pooled ruby sprite used for the collect burst. StartAnimation places it at a random spot with
 * a random size and tilt, then launches it with a random force and spin. FixedUpdate deactivates
 * it once it falls below local y -640.
 */
using System;
using GarnoNo;
using UnityEngine;
using GarnoNo.Popup;
using UnityEngine.UI;


public class UIRubyPiece : PoolableObject
{
    
    public override void CleanUp()
    {
    }

    public override void Init()
    {
    }
    
    // Start is called before the first frame update
    void Start() {
    }

    private void FixedUpdate() {
        if(transform.localPosition.y < -640)
            Deactivate();
    }

    public void StartAnimation()
    {
        transform.localPosition = new Vector3(UnityEngine.Random.Range(-300,300),UnityEngine.Random.Range(-300,200), 0);
        var randomScale = UnityEngine.Random.Range(0.5f, 1f);
        transform.localScale = new Vector3(randomScale, randomScale, 0);
        transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-45f, 45f));
        // Horizontal push of 0 to 199 with a random sign; integer Range(0,2) yields 0 or 1.
        var xForce = UnityEngine.Random.Range(0, 200) * (UnityEngine.Random.Range(0,2) == 1 ? 1 : -1);
        var yForce = UnityEngine.Random.Range(50, 600);
        rigidbody2d.AddForce(new Vector2(xForce, yForce));
        rigidbody2d.angularVelocity = UnityEngine.Random.Range(-100, 100);
    }
}
