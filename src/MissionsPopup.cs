/*
 * Builds the missions popup. Init first completes every mission whose check passes, then fills the
 * list with pooled MissionButtons and installs UpdateButtons as the manager's update callback. One
 * frame later it scrolls to the active mission and pops in a window of seven buttons around it.
 * ScrollToNewMission tweens the scroll to the current active mission, and CloseButtonPressed
 * removes the callback before closing.
 */
using GarnoNo;
using GarnoNo.Popup;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionsPopup : PopupBase
{
    [SerializeField]
    RectTransform missionsList;
    [SerializeField]
    ScrollRect scroll;

    List<MissionButton> buttons;

    public void Init(float delay)
    {
        SoundManager.PlaySound(AudioTypes.Popup);

        buttons = new List<MissionButton>();

        var missions = MissionsManager.Instance.Missions.List;

        for (int i=0; i<missions.Count; i++)
        {
            BaseMission mission = missions[i];
            // Completing missions before the buttons are set up lets each button show its updated
            // state.
            if (mission.CompletionCheck())
                mission.CompleteMission();
            MissionButton button = ObjectPooler.Instance.GetPooledObject<MissionButton>();
            button.transform.SetParent(missionsList);
            button.transform.localScale = Vector3.one;
            button.MissionInfo = mission;
            button.Initialize(i + 1, MissionsManager.Instance.IsActive(i));
            button.Popup = this;

            buttons.Add(button);
        }

        // Plain assignment replaces any callback already registered, so only this popup is
        // notified.
        MissionsManager.Instance.OnMissionsUpdate = UpdateButtons;
        StartCoroutine(HandleScrollAndPop(delay));
    }

    IEnumerator HandleScrollAndPop(float delay)
    {
        // Waiting for the end of frame and forcing a layout rebuild gives the content its final
        // height before the normalized position is set.
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(scroll.content);
        int activeMission = MissionsManager.Instance.ActiveMission;

        // InverseLerp(Count - 3, 2, active - 1), clamped. With 20 missions and active 1: (0 - 17)
        // / (2 - 17) clamps to 1, the top. With active 18 it gives 0, the bottom.
        float scrollT = Mathf.InverseLerp(MissionsManager.Instance.Missions.List.Count - 3, 2, activeMission - 1);
        OnScrollUpdate(scrollT);

        // Picks seven consecutive buttons to animate. With 20 missions and active 10 this is
        // buttons 7 to 13; for active below 3 it starts at 0, and near the end it starts at Count
        // - 7. The list must hold at least seven buttons for this indexing.
        int popStart = 0;
        if(activeMission < 3)
        {
            popStart = 0;
        }
        else if(activeMission > MissionsManager.Instance.Missions.List.Count-4)
        {
            popStart = MissionsManager.Instance.Missions.List.Count - 7;
        }
        else
        {
            popStart = activeMission - 3;
        }

		float popInDelayStep   = 0.1f;
        float popInDelay = delay;
        for (int i = popStart; i < popStart + 7; i++)
        {
            MissionButton button = buttons[i];
            button.PopIn(popInDelay);
            popInDelay += popInDelayStep;
        }
    }

    public void ScrollToNewMission()
    {
        int activeMission = MissionsManager.Instance.ActiveMission;
        float scrollT = Mathf.InverseLerp(MissionsManager.Instance.Missions.List.Count - 3, 2, activeMission - 1);
        // Uses the same target as HandleScrollAndPop and tweens there from the current position
        // over 0.5 s.
        iTween.ValueTo(gameObject, iTween.Hash("from", scroll.verticalNormalizedPosition, "to", scrollT, "time", .50f, "easetype", iTween.EaseType.easeOutSine, "onupdate", "OnScrollUpdate"));
    }

    void OnScrollUpdate(float val)
    {
        scroll.verticalNormalizedPosition = val;
    }

    void UpdateButtons()
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            MissionButton button = buttons[i];
            button.Initialize(i + 1, MissionsManager.Instance.IsActive(i));
        }
    }

    public void CloseButtonPressed()
    {
        MissionsManager.Instance.OnMissionsUpdate = null;
        Close(0f);
    }
}
