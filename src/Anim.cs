/*
 * Runs a looping sequence of colour steps. Each step is a StepButton with fade and hold durations,
 * and its list index also indexes the per-step colour arrays on the global style and on every
 * module's style. While playing, Update advances time and wraps to the next step once fade plus
 * hold has elapsed, then recolours the modules and floor. Setting CurStep reselects the button,
 * resets time, recolours and refreshes the timing controls. AddStep and RemoveStep keep the button
 * list, the colour arrays and the button ids aligned.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class Anim : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; other scripts reach the animator through it.
    /// </summary>
    public static Anim inst;
    public float holdTime;
    public List<StepButton> steps;
    public GameObject stepButtonPrefab;
    private bool isPlaying;
    /// <summary>
    /// Copied into each new step along with holdTime; a user-added step then takes the current
    /// step's timings instead, if one is selected.
    /// </summary>
    public float fadeTime = 4;
    /// <summary>
    /// -1 means no step is selected. Clear and RemoveStep write the field directly because the
    /// CurStep setter would index steps[-1].
    /// </summary>
    private int curStep = -1;

    public bool IsPlaying
    {
        get
        {
            return isPlaying;
        }
        set
        {
            if (isPlaying == value) return;

            isPlaying = value;

            // Update time and all buttons if play state ever changes
            if (isPlaying) time = 0;

            UI.inst.animPlay.GetComponent<ButtonWithText>().SetOn(isPlaying);
            UI.inst.animPlay.SetPlaying(isPlaying);

            UpdateModuleColors();
            Global.inst.UpdateFloorColor();
        }
    }
    public float time { get; private set; } // Current anim time within the current step
    public int CurStep
    {
        get
        {
            return curStep;
        }
        set
        {
            // There is no range check, so the value must be a valid index into steps or
            // steps[curStep] throws. The field is written first so the recolour calls below see
            // the new step.
            curStep = value;

            foreach (StepButton b in steps) b.Selected = false;
            time = 0;

            steps[curStep].Selected = true;

            UpdateModuleColors();
            Global.inst.UpdateFloorColor();
            UI.inst.SelectCurColor();
            UpdateTimeButtons();
        }
    }
    /// <summary>
    /// Wraps backwards: with 3 steps and curStep 0 this gives 2.
    /// </summary>
    public int PrevStep { get { return curStep > 0 ? curStep - 1 : steps.Count - 1; } }
    public int NextStep
    {
        get
        {
            int next = curStep + 1;
            // Wraps forwards: with 3 steps and curStep 2, next becomes 3 and resets to 0.
            if (next >= steps.Count) next = 0;
            return next;
        }
    }

    // Remove step
    public void RemoveStep()
    {
        // Moves color values to left by 1, writes -1 into the last one
        for (int i = CurStep; i < steps.Count-1; ++i)
        {
            // Shifts the later colours down by one. Removing step 1 of 4 copies 2→1 and 3→2, then
            // the lines below write -1 into slot 3.
            Global.inst.style.colors[i] = Global.inst.style.colors[i + 1];

            foreach (Module m in Global.inst.modules) m.style.colors[i] = m.style.colors[i + 1];
        }
        foreach (Module m in Global.inst.modules) m.style.colors[steps.Count - 1] = -1;
        Global.inst.style.colors[steps.Count - 1] = -1;

        // Destroy takes effect at the end of the frame, so RemoveAt is what drops the reference
        // right away.
        Destroy(steps[CurStep].gameObject);
        steps.RemoveAt(CurStep);
        // None left: the field is set as in Clear
        if (steps.Count == 0) { curStep = -1; UpdateModuleColors(); Global.inst.UpdateFloorColor(); }
        else if (CurStep > steps.Count - 1) CurStep = steps.Count - 1;
        else CurStep = CurStep; // Just to set everything up
        // Shrinks the scroll area to the new step count.
        UpdateScrollContent();
        UpdateButtons();

        Global.inst.OnChanged();
    }

    // Add step
    // byUser - whether user or any other source invoked add step
    //   if user added it - it should immediately go to it
    public void AddStep(bool byUser = true)
    {
        // Caps the list at 100 steps, the size of the per-step colour arrays.
        if(steps.Count == 100) return;

        GameObject go = Instantiate(stepButtonPrefab);
        go.GetComponent<RectTransform>().SetParent(UI.inst.animStepButtonParent);
        go.GetComponent<RectTransform>().localScale = Vector3.one;
        go.GetComponent<RectTransform>().localPosition = Vector3.zero;
        go.GetComponent<RectTransform>().localRotation = Quaternion.identity;
        // Reapplies the curved UI effect so the new button is curved too in VR.
        if(VRControl.inst.isVR)
            UI.inst.GetComponent<CurvedUI.CurvedUISettings>().AddEffectToChildren();

        StepButton stepButton = go.GetComponent<StepButton>();
        steps.Add(stepButton);
        // The step was just appended, so its Id is the last index, which is also its colour-array
        // slot.
        stepButton.Id = steps.IndexOf(stepButton);
        stepButton.GetComponent<RectTransform>().SetAsLastSibling();
        // Keeps the add button after every step button.
        UI.inst.animAdd.GetComponent<RectTransform>().SetAsLastSibling();
        UpdateScrollContent();

        stepButton.fade = fadeTime;
        stepButton.hold = holdTime;

        if (byUser)
        {
            IsPlaying = false;
            Global.inst.style.colors[stepButton.Id] = 1;
            if (curStep != -1)
            {
                // Copy curStep timings and colors
                stepButton.fade = steps[CurStep].fade;
                stepButton.hold = steps[CurStep].hold;
                foreach (Module m in Global.inst.modules) m.style.colors[stepButton.Id] = m.style.colors[CurStep];
                Global.inst.style.colors[stepButton.Id] = Global.inst.style.colors[CurStep];
            }
            // Going through the setter resets time and refreshes the controls. Playback was
            // stopped above so Update doesn't move off the new step.
            CurStep = steps.IndexOf(stepButton);

            Global.inst.OnChanged();
        }
        // Reassigns ids by position and enables play only when there are at least two steps.
        UpdateButtons();
    }

    private void Awake()
    {
        inst = this;
        steps = new List<StepButton>();
    }

    // Remove all steps (form list)
    public void Clear()
    {
        IsPlaying = false;
        foreach (StepButton sb in steps) Destroy(sb.gameObject);
        steps.Clear();
        // Set directly, bypassing the setter, since steps is now empty.
        curStep = -1;
    }

    private void Update()
    {
        if (isPlaying)
        {
            time += Time.deltaTime;
            // A step ends after fade plus hold; with fade 4 and hold 1 it switches at time 5. The
            // setter resets time to 0, so any overshoot is dropped.
            if (time >= steps[CurStep].fade + steps[CurStep].hold)
            {
                CurStep = NextStep;
            }
            // Recolours on every playing frame, not only when the step changes.
            Global.inst.UpdateFloorColor();
            UpdateModuleColors();
        }
    }

    public void RefreshState()
    {
        // Simulate clicking on step button loading file
        Save.inst.ApplyCurrentAnimSteps();

        UpdateButtons();
        UpdateTimeButtons();

        UI.inst.animPlay.GetComponent<ButtonWithText>().isOn = isPlaying; UI.inst.animPlay.SetPlaying(isPlaying);
    }

    // Update all modules for anim purpose
    public void UpdateModuleColors()
    {
        foreach (Module module in Global.inst.modules)
        {
            module.UpdateBodyColor();
        }
    }

    public void TogglePlay()
    {
        IsPlaying = !IsPlaying;
        // Playback starts from the step after the selected one, with time 0.
        if (isPlaying) CurStep = NextStep;
    }

    public void UpdateScrollContent()
    {
        // One 70-unit slot per step plus one for the add button: 3 steps give 280.
        UI.inst.animScrollContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (steps.Count+1) * 70f);
    }

    public void UpdateButtons()
    {
        for (int i = 0; i < steps.Count; ++i)
        {
            steps[i].Color = UI.inst.GetStepColor(i);
            steps[i].Id = i;
            steps[i].SetMirror(i % 2 == 0);
        }
        UI.inst.animPlay.GetComponent<ButtonWithText>().SetInteractable(steps.Count > 1);
    }

    public void UpdateButtonColors(float animTime)
    {
        foreach (StepButton b in steps)
        {
            b.button.UpdateColor(animTime);
            b.remove.UpdateColor(animTime);
        }
    }

    public void UpdateTimeButtons()
    {
        UI.inst.animFadeTime.text = steps[CurStep].fade.ToString("F2");
        // Minus stays enabled only while the result is at least 0.1 and plus only while it is at
        // most 9.9. From 9.75, plus would give 10.0, so it is disabled.
        UI.inst.animFadeMinus.SetInteractable(steps[CurStep].fade - 0.25f >= 0.1f);
        UI.inst.animFadePlus.SetInteractable(steps[CurStep].fade + 0.25f <= 9.9f);

        UI.inst.animHoldTime.text = steps[CurStep].hold.ToString("F2");
        UI.inst.animHoldMinus.SetInteractable(steps[CurStep].hold - 0.25f >= 0.1f);
        UI.inst.animHoldPlus.SetInteractable(steps[CurStep].hold + 0.25f <= 9.9f);
    }

    // Fade time (fade out)
    public void OnFadePlus()
    {
        // The handlers don't check limits; they rely on UpdateTimeButtons having disabled the
        // buttons.
        steps[CurStep].fade += 0.25f;
        UpdateTimeButtons();
    }
    public void OnFadeMinus()
    {
        steps[CurStep].fade -= 0.25f;
        UpdateTimeButtons();
    }
    // Hold time
    public void OnHoldPlus()
    {
        steps[CurStep].hold += 0.25f;
        UpdateTimeButtons();
    }
    public void OnHoldMinus()
    {
        steps[CurStep].hold -= 0.25f;
        UpdateTimeButtons();
    }
}
