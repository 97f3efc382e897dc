/*
 * The first-run tutorial panel. Each step (tap and hold, hold, release) is a child object with its
 * own text; showing a step turns the panel on with only that child active, and Hide turns it off.
 */
using UnityEngine;
using GarnoNo;

public class Tutorial : RGMonoBehaviour
{
    [SerializeField] private GameObject tapAndHoldStep;
    [SerializeField] private GameObject holdStep;
    [SerializeField] private GameObject releaseStep;

    public void ShowTapAndHold()
    {
        ShowStep(tapAndHoldStep);
    }

    public void ShowHold()
    {
        ShowStep(holdStep);
    }

    public void ShowRelease()
    {
        ShowStep(releaseStep);
    }

    public void Hide()
    {
        ShowStep(null);
        gameObject.SetActive(false);
    }

    private void ShowStep(GameObject step)
    {
        gameObject.SetActive(true);
        tapAndHoldStep.SetActive(step == tapAndHoldStep);
        holdStep.SetActive(step == holdStep);
        releaseStep.SetActive(step == releaseStep);
    }
}
