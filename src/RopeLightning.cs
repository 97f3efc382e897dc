/*
 * A rope that plays a lightning particle at the attached pin. It starts a shock sound on attach
 * and stops it on hide, only for the player's rope. The base rope fling is suppressed.
 */
using DG.Tweening;
using UnityEngine;


public class RopeLightning : Rope 
{
    [SerializeField] private ParticleSystem pinLightning;

    public override void OnPinAttached()
    {
        if(IsPlayer) {
            SoundManager.PlayLightningShock(0.2f);
        }
        
        // The effect is moved and started before the base attach logic runs.
        pinLightning.transform.position = pinToConnect.transform.position;
        pinLightning.Play();
        base.OnPinAttached();
    }

    public override void Hide() {
        if (IsPlayer) {
            SoundManager.StopLightningShock(0.2f);
        }
        
        base.Hide();
    }

    protected override void PlayRopeFling() {
        
    }
}
