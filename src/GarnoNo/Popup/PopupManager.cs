/*
 * Keeps a list of shown popups and places each one under this object before showing it, either at
 * once or after an optional delay through a coroutine. Each popup removes itself from the list
 * through its OnClose event, so the count stays current without the manager polling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GarnoNo.Popup
{
    public class PopupManager : MonoSingleton<PopupManager>
    {
        public int ActivePopupCount => activePopups.Count();

        private List<PopupBase> activePopups;//list of active popups, popup manages this list all by itself

        private void Start()
        {
        }

        private void Awake()
        {
            activePopups = new List<PopupBase>();
        }

        public void Show(PopupBase popup, float delay = 0f,bool withoutAnimation = false)
        {
            // The popup is counted as active immediately, even while a delayed show is still
            // waiting.
            activePopups.Add(popup);
            popup.OnClose += (sender) =>
            {
                activePopups.Remove(sender);
            };

            if (withoutAnimation)
            {
                ShowInstantly(popup);
            }
            else
            {
                StartCoroutine(StartAnimation(popup, delay));
            }


        }

        private IEnumerator StartAnimation(PopupBase popup, float delay)
        {
            if (delay > 0f)
                yield return new WaitForSeconds(delay);
            popup.gameObject.SetActive(true);
            // worldPositionStays false keeps the popup's local layout, then it is centred on the
            // manager.
            popup.transform.SetParent(transform, false);
            popup.transform.localPosition = Vector3.zero;
            popup.OnPreInit();
            float animationDuration = 0.25f;
            popup.Show(animationDuration);
        }

        private void ShowInstantly(PopupBase popup)
        {
            popup.gameObject.SetActive(true);
            popup.transform.SetParent(transform, false);
            popup.transform.localPosition = Vector3.zero;
            popup.transform.localScale = Vector3.one;
            popup.OnPreInit();
            popup.ShowInstantly();
        }
    }
}
