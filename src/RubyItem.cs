/*
 * A pooled collectible that is collected when a car enters its trigger. It fires a light haptic
 * and then works out a value of 1, doubled in fever mode and doubled again with an active
 * subscription. It shows the value, plays the Collect animation, reports the mission event and
 * sound, and adds the value as currency.
 */
using System;
using GarnoNo;
using GarnoNo.Haptic;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;


public class RubyItem : PoolableObject {
    [SerializeField] private TextMeshPro collectedAmount; 

    private void Awake() {
    }

    public override void Init() {
        // Clears a Collect trigger left from a previous use so a reused ruby does not animate at
        // once.
        animator.ResetTrigger("Collect"); 
    }

    public override void CleanUp() {
        
    }

    public void RubyCollected() {
        int value = 1;

        value *= RacingManager.Instance.IsFeverMode ? 2 : 1;
        
        // With fever and a subscription both active the value is 4.
        value *= MonoSingleton<PurchaseManager>.Instance.IsSubActive ? 2 : 1;
        
        collectedAmount.text = $"+{value}";
        animator.SetTrigger("Collect");

        MissionsManager.Instance.EventReport(MissionsType.RubiesCollected, value);
        
        SoundManager.PlaySound(AudioTypes.RubyCollect);
        
        GameManager.Instance.IncreaseCurrency(value);
    }


    private void OnTriggerEnter2D(Collider2D other) {
        if(other.gameObject.CompareTag("Car")) {
            RubyHapticManager.Haptic(HapticTypes.LightImpact, false);
            RubyCollected();
        }
    }
}
