/*
 * Input field that hides its placeholder text while it has focus and shows it again on losing
 * focus. The base handler runs first in both cases. Fields without a placeholder are skipped.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GarnoNo
{
  public class RGInputField : InputField
  {
    public override void OnSelect(BaseEventData eventData)
    {
      base.OnSelect(eventData);
      HandleOnSelect();
    }

    private void HandleOnSelect()
    {
      if(placeholder != null)
      {
        placeholder.enabled = false;
      }
    }

    public override void OnDeselect(BaseEventData eventData)
    {
      base.OnDeselect(eventData);
      HandleOnDeselect();
    }

    private void HandleOnDeselect()
    {
      if(placeholder != null)
      {
        placeholder.enabled = true;
      }
    }
  }
}
