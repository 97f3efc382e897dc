/*
 * Stretches a rope sprite and its shadow from the rope's position to a pin and turns it toward
 * that pin. The first attach tweens the length over 0.08 seconds and then tells the pin the rope
 * is connected; later calls set the length at once, and Hide collapses it to zero.
 */
using System.Collections;
using UnityEngine;
using GarnoNo;

public class Rope : RGMonoBehaviour
{
    private bool isPlayer;

    public bool IsPlayer
    {
        get
        {
            return this.isPlayer;
        }

        set
        {
            isPlayer = value;

            if (isPlayer)
            {
                // Player rope is opaque yellow with a stronger shadow; other ropes are
                // half-transparent grey with a faint shadow.
                spriteRenderer.color = new Color32(255, 241, 89, 255);
                ropeShadow.color = ropeShadow.color.ChangeAlpha(103f/255);
            }
            else
            {
                spriteRenderer.color = new Color32(127, 127, 127, 127);
                ropeShadow.color = ropeShadow.color.ChangeAlpha(0.1f);
            }
        }
    }
    private float animatedHeight;
    protected Pin pinToConnect;
    [SerializeField] private SpriteRenderer ropeShadow;

    public void CalculateForPin(Pin pinToConnect, bool isFirst)
    {
        this.pinToConnect = pinToConnect;
        Vector3 pinPosition = pinToConnect.transform.position;

        Vector3 diff = transform.position - pinPosition;

        // Only x and y count, so an offset of (3, 4, 2) gives a length of 5.
        float dis = Mathf.Sqrt(diff.x * diff.x + diff.y * diff.y);
        if (isFirst)
        {
            AnimateToPin(dis);
            PlayRopeFling();
        }
        else
        {
            UpdateHeight(dis);
        }

        float angle = Helper.AngleBetweenVector2(transform.position, pinPosition);

        // The length grows along the sprite's local y axis, hence the 90 degree offset.
        transform.rotation = Quaternion.Euler(0, 0, angle - 90);
    }

    protected virtual void PlayRopeFling()
    {
        if (IsPlayer)
        {
            SoundManager.PlaySound(AudioTypes.RopeFling);
        }
    }

    public virtual void Hide()
    {
        AnimateToCar();
    }

    public void AnimateToPin(float height)
    {
        animatedHeight = height;
        // Stopping the named tween first keeps an older one from overwriting the new length.
        iTween.StopByName(gameObject, "RopeSizeAnimation");
        // iTween feeds each interpolated value to UpdateHeight and calls OnPinAttached once the
        // target is reached.
        iTween.ValueTo(gameObject, new Hashtable()
        {
            {"name", "RopeSizeAnimation"},
            {"from", spriteRenderer.size.y},
            {"to", height},
            {"time", 0.08f},
            {"easetype", iTween.EaseType.easeOutSine},
            {"onUpdate", "UpdateHeight"},
            {"oncomplete", "OnPinAttached"}
        });
    }

    private void Update()
    {
        // The shadow trails 0.09 units below the rope every frame.
        ropeShadow.transform.position = transform.position + Vector3.down * 0.09f;
    }

    public virtual void OnPinAttached()
    {
        pinToConnect.RopeConnected();
    }

    public void AnimateToCar()
    {
        iTween.StopByName(gameObject, "RopeSizeAnimation");
        // The tween is stopped before zeroing, or a running one would regrow the rope.
        UpdateHeight(0);
    }

    public void UpdateHeight(float height)
    {
        spriteRenderer.size = new Vector2(spriteRenderer.size.x, height);
        ropeShadow.size = new Vector2(ropeShadow.size.x, height);
    }

    public void ChangeSortingLayer(string sortingLayer)
    {
        spriteRenderer.sortingLayerName = sortingLayer;
        ropeShadow.sortingLayerName = sortingLayer;
    }
}
