/*
 * Shows and closes a popup. Show scales the content in with iTween and fades the background from
 * zero back up to its starting alpha, while ShowInstantly jumps straight to the final state. Both
 * routes end in OnShowCompleted, which raises OnShowComplete. Close raises OnClose first, so
 * listeners such as the manager can drop the popup, then hands pooled children back to the pooler
 * before destroying the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GarnoNo.Popup
{
    public class PopupBase : RGMonoBehaviour
    {
        [SerializeField] protected Image background;//fade background
        [SerializeField] protected GameObject popupContent;

        [SerializeField] private bool isFullScreen = false;//is popup full screen? if so position won't chane, it will just fade in

        public UnityAction<PopupBase> OnClose;
        public UnityAction<PopupBase> OnShowComplete; 

        public bool ShowBackground = true; 

        private void Start()
        {
            // Without an assigned content object the whole popup is animated.
            if (popupContent == null)
            {
                popupContent = gameObject;
            }
            if(background != null)
                OnFadeUpdate(0f);
        }

        public virtual void Close(float delay = 0f)
        {
            // A positive delay defers the whole close, including the OnClose event, to
            // DelayedClose, which calls Close again with no delay.
            if (delay > 0f)
                StartCoroutine(DelayedClose(delay));
            else
            {
                OnClose?.Invoke(this);

                // Pooled objects parented under the popup are moved to the pooler and deactivated
                // first, so DestroyImmediate below does not destroy them along with the popup.
                var poolableObjects = transform.GetComponentsInChildren<PoolableObject>();
                foreach(var obj in poolableObjects)
                {
                    obj.transform.SetParent(ObjectPooler.Instance.transform);
                    obj.Deactivate();
                }

                gameObject.SetActive(false);
                DestroyImmediate(gameObject);
            }
        }
        public virtual void Show(float animationDuration = 0.25f)
        {
            if (popupContent == null)
            {
                popupContent = gameObject;
            }
            if (!isFullScreen)
            {
                // Starts from near-zero scale and overshoots slightly with easeOutBack before
                // settling at one; iTween.Stop first removes any running tween on the content so
                // two scale tweens don't fight.
                popupContent.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
                iTween.Stop(popupContent);

                iTween.ScaleTo(popupContent,
                    iTween.Hash("scale", Vector3.one, "time", animationDuration, "islocal", true,
                    "easetype", iTween.EaseType.easeOutBack, "oncomplete", nameof(OnShowCompleted), "oncompletetarget", gameObject));
            }
            else
            {
                // Full-screen popups start slightly enlarged at 1.2 and shrink to one.
                popupContent.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                iTween.Stop(popupContent);

                iTween.ScaleTo(popupContent,
                    iTween.Hash("scale", Vector3.one, "time", animationDuration, "islocal", true,
                    "easetype", iTween.EaseType.easeOutSine, "oncomplete", nameof(OnShowCompleted), "oncompletetarget", gameObject));
            }

            // background fade
            if (background)
            {
                // The alpha set on the background is the fade target: a background at 0.6 drops to
                // 0 and rises back to 0.6 over 0.2 seconds through OnFadeUpdate.
                var initial = background.color.a;
                OnFadeUpdate(0f);
                iTween.Stop(background.gameObject);

                iTween.ValueTo(background.gameObject,
                    iTween.Hash("from", 0f, "to", initial, "time", 0.2f,
                        "easetype", iTween.EaseType.easeOutSine, "onupdate", nameof(OnFadeUpdate), "onupdatetarget", gameObject));
            }
        }

        protected virtual void OnFadeUpdate(float newAlpha)
        {
            background.color = background.color.ChangeAlpha(newAlpha);
        }

        public virtual void ShowInstantly()
        {
            if (popupContent == null)
            {
                popupContent = gameObject;
            }
            // Unlike Show, this sets the background to full alpha rather than to its original
            // value.
            if(background != null)
                OnFadeUpdate(1f);
            popupContent.transform.localScale = Vector3.one;
            transform.localScale = Vector3.one;
            OnShowCompleted();
        }

        protected virtual void OnShowCompleted()
        {
            OnShowComplete?.Invoke(this);
        }

        public virtual void OnPreInit()
        {
            ShowBackground = true;
        }

        private IEnumerator DelayedClose(float delay)
        {
            yield return new WaitForSeconds(delay);
            Close();
        }
    }
}
