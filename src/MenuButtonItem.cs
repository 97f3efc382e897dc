/*
 * Slides a menu button horizontally to x = 0 and back to a remembered position, using iTween value
 * tweens applied through OnMoveButton, and pops a notification badge in and out. Show records the
 * return position, so it must come before Hide. Calling Show again while the button is shown
 * records the shown position instead.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using GarnoNo;

public class MenuButtonItem : RGMonoBehaviour
{
    [SerializeField] private GameObject notificationIcon;
    private Vector2 initialPosition;

    public void Show(float delay, float duration = 0.2f)
    {
        // Stopping any running tween first keeps an unfinished Hide from competing with this one.
        iTween.Stop(gameObject);
        initialPosition = rectTransform.anchoredPosition;
        iTween.ValueTo(gameObject, iTween.Hash(
                        "from", rectTransform.anchoredPosition,
                        "to", new Vector2(0, rectTransform.anchoredPosition.y),
                        "time", duration,
                        "delay", delay,
                        "easetype", iTween.EaseType.easeOutBack,
                        "islocal", true,
                        "onupdate", "OnMoveButton"
                    ));
    }

    public void Hide(float delay = 0f, float duration = 0.2f)
    {
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash(
                        "from", rectTransform.anchoredPosition,
                        "to", initialPosition,
                        "time", duration,
                        "delay", delay,
                        "easetype", iTween.EaseType.easeInBack,
                        "islocal", true,
                        "onupdate", "OnMoveButton"
                    ));
    }

    public void ShowNotification()
    {
        if (notificationIcon == null)
        {
            return;
        }
        notificationIcon.SetActive(true);
        iTween.Stop(notificationIcon);
        // The badge grows to full scale with an overshoot; HideNotification stops the tween and
        // leaves the scale wherever it was.
        iTween.ScaleTo(notificationIcon, iTween.Hash(
                      "scale", Vector3.one,
                      "time", 0.25f,
                      "islocal", true,
                      "easetype", iTween.EaseType.easeOutBack
                  ));
    }

    public void HideNotification()
    {
        if (notificationIcon == null)
        {
            return;
        }
        iTween.Stop(notificationIcon);
        notificationIcon.SetActive(false);
    }

    /// <summary>
    /// Target of the onupdate callbacks, which iTween finds by name; only x changes, since Show
    /// keeps the current y.
    /// </summary>
    private void OnMoveButton(Vector2 position)
    {
        rectTransform.anchoredPosition = position;
    }

    public void DisableButton()
    {
        // Needs a Button component on the same object.
        GetComponent<Button>().interactable = false;
    }

    public void EnableButton()
    {
        GetComponent<Button>().interactable = true;
    }
}
