/*
 * A rating prompt: OK raises OnOkButtonPressed and then closes; No Thanks closes without raising
 * it.
 */
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.Events;

namespace GarnoNo
{
    public class PopupRating : PopupBase
    {
        public UnityAction OnOkButtonPressed;

        public void OnOkPressed()
        {
            OnOkButtonPressed?.Invoke();
            Close();
        }

        public void OnNoThanksPressed()
        {
            Close();
        }
    }
}
