/*
 * Base for pooled objects: Activate turns the object on and runs Init, and Deactivate runs its
 * one-shot callback and CleanUp, moves the object back under the pooler's transform, and disables
 * it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace GarnoNo
{
  public abstract class PoolableObject : RGMonoBehaviour
  {
    private bool isActive = false;
    public string Key { get; set; }

    public UnityAction<PoolableObject> OnDeactivate;

    public void Activate()
    {
      gameObject.SetActive(true);
      Init();

      isActive = true;
    }

    public void Deactivate()
    {
      // Cleared first, so that the later SetActive(false) passes the check in OnDisable.
      isActive = false;

      if(OnDeactivate != null)
      {
        OnDeactivate.Invoke(this);
      }

      CleanUp();

      transform.SetParent(ObjectPooler.Instance.transform);

      gameObject.SetActive(false);
      // Listeners are cleared, so each activation needs fresh subscribers.
      OnDeactivate = null;
    }

    public abstract void Init();
    public abstract void CleanUp();

    private void OnDisable()
    {
      // Logs only when the object itself was switched off while still flagged active. If the
      // object was hidden by a parent, activeSelf stays true and nothing is logged.
      if(gameObject.activeSelf == true || !isActive)
      {
        return;
      }

      Debug.LogError("DONT CALL SETACTIVE ON POOLABLE OBJECTS!!!");
    }
  }
}
