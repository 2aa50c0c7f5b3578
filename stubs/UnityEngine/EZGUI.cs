// Stand-in for EZ GUI, the sprite and control add-on for Unity: only the controls and members that the
// scripts use. A control keeps the target script and method that its tap sends, as EZ GUI's inspector
// does; the host's `tap`, `type` and `slide` commands drive it. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public interface IUIObject
{
    GameObject gameObject { get; }
}

public struct POINTER_INFO
{
    public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, DRAG, RELEASE_OFF }
    public INPUT_EVENT evt;
}

public delegate void EZValueChangedDelegate(IUIObject obj);
public delegate void EZInputDelegate(ref POINTER_INFO ptr);

/// <summary>A sprite: its size, colour and whether it is hidden.</summary>
public class SpriteRoot : MonoBehaviour
{
    public float width;
    public float height;
    public Color color = Color.white;
    private bool hidden;

    public void SetSize(float w, float h) { width = w; height = h; }
    public void SetColor(Color c) { color = c; }
    public void Hide(bool hide) { hidden = hide; }
    public bool IsHidden() { return hidden; }
}

/// <summary>A sprite with frame animations: which one plays, in which direction, at which frame.</summary>
public class PackedSprite : SpriteRoot
{
    public string animationName;
    public int frame;
    public float framerate = 15f;
    public bool playing;
    public bool reversed;

    public void PlayAnim(string name) { Play(name, 0, false); }
    public void PlayAnim(int index, int startFrame) { Play(animationName, startFrame, false); }
    public void PlayAnimInReverse(string name) { Play(name, frame, true); }
    public void PauseAnim() { playing = false; }
    public void StopAnim() { playing = false; frame = 0; }
    public void SetCurFrame(int index) { frame = index; }
    public void SetFramerate(float fps) { framerate = fps; }

    private void Play(string name, int startFrame, bool reverse)
    {
        animationName = name;
        frame = startFrame;
        reversed = reverse;
        playing = true;
    }
}

public class SuperSprite : PackedSprite { }

public class SpriteText : MonoBehaviour
{
    public string text = string.Empty;
    public string Text { get { return text; } set { text = value ?? string.Empty; } }
}

public static class UIPanelManager
{
    public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack }
}

/// <summary>A panel: bringing it in shows it at its full scale, dismissing it takes it out and hides it.</summary>
public class UIPanel : MonoBehaviour, IUIObject
{
    public void StartTransition(UIPanelManager.SHOW_MODE mode)
    {
        bool show = mode == UIPanelManager.SHOW_MODE.BringInForward || mode == UIPanelManager.SHOW_MODE.BringInBack;
        if (show) transform.localScale = Vector3.one;
        gameObject.SetActiveRecursively(show);
    }
}

/// <summary>The base of every control: a tap sends methodToInvoke to scriptWithMethodToInvoke and calls the delegates.</summary>
public class AutoSpriteControlBase : SpriteRoot, IUIObject
{
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = string.Empty;
    public bool controlIsEnabled = true;
    public object Data;
    public string text = string.Empty;
    private EZValueChangedDelegate changed;
    private EZInputDelegate input;

    public virtual string Text { get { return text; } set { text = value ?? string.Empty; } }

    public void AddValueChangedDelegate(EZValueChangedDelegate del) { changed += del; }
    public void AddInputDelegate(EZInputDelegate del) { input += del; }

    /// <summary>A touch on the control, as EZ GUI handles it.</summary>
    public void Tap()
    {
        if (!controlIsEnabled) return;
        SendInput(POINTER_INFO.INPUT_EVENT.PRESS);
        OnTap();
        SendInput(POINTER_INFO.INPUT_EVENT.RELEASE);
        ValueChanged();
    }

    protected virtual void OnTap() { }

    protected void SendInput(POINTER_INFO.INPUT_EVENT evt)
    {
        var ptr = new POINTER_INFO { evt = evt };
        input?.Invoke(ref ptr);
    }

    /// <summary>Calls the value-changed delegates, then sends the control's method (with the control when it takes one).</summary>
    protected void ValueChanged()
    {
        changed?.Invoke(this);
        if (scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke)) return;
        var method = Engine.FindMethod(scriptWithMethodToInvoke.GetType(), methodToInvoke, this);
        if (method == null) { Debug.LogError(scriptWithMethodToInvoke.GetType().Name + " has no method " + methodToInvoke); return; }
        Engine.Call(scriptWithMethodToInvoke, method, method.GetParameters().Length == 1 ? this : null);
    }
}

public class UIButton : AutoSpriteControlBase { }

public class UIListItem : AutoSpriteControlBase { }

public class UIListButton : UIButton { }

/// <summary>A toggle with named states; a tap goes on to the next state.</summary>
public class UIStateToggleBtn : AutoSpriteControlBase
{
    public string[] states = { "On", "Off" };
    private int state;

    public string StateName { get { return states.Length == 0 ? string.Empty : states[state]; } }

    public void SetToggleState(string name)
    {
        int index = Array.IndexOf(states, name);
        if (index >= 0) state = index;
    }

    protected override void OnTap() { if (states.Length > 0) state = (state + 1) % states.Length; }
}

/// <summary>A radio button: a tap selects it and clears the others of its group (its siblings).</summary>
public class UIRadioBtn : AutoSpriteControlBase
{
    private bool value;

    public bool Value { get { return value; } set { this.value = value; } }

    protected override void OnTap()
    {
        if (transform.parent != null)
            foreach (UIRadioBtn other in transform.parent.gameObject.GetComponentsInChildren<UIRadioBtn>(true))
                if (other != this && other.transform.parent == transform.parent) other.value = false;
        value = true;
    }
}

/// <summary>A slider from 0 to 1.</summary>
public class UISlider : AutoSpriteControlBase
{
    private float value;

    public float Value { get { return value; } set { this.value = Mathf.Clamp01(value); } }

    /// <summary>Drags the knob to that value.</summary>
    public void Slide(float to)
    {
        if (!controlIsEnabled) return;
        SendInput(POINTER_INFO.INPUT_EVENT.PRESS);
        Value = to;
        SendInput(POINTER_INFO.INPUT_EVENT.RELEASE);
        ValueChanged();
    }
}

/// <summary>A text field: typing enters one character at a time, each change reaching the delegates and the method.</summary>
public class UITextField : AutoSpriteControlBase
{
    /// <summary>The text shows in the field's SpriteText, as EZ GUI's does.</summary>
    public override string Text { get { return base.Text; } set { base.Text = value; SpriteText shown = GetComponentInChildren<SpriteText>(); if (shown != null) shown.Text = base.Text; } }

    /// <summary>Clears the field key by key, then types the text.</summary>
    public void Type(string typed)
    {
        while (Text.Length > 0) { Text = Text.Substring(0, Text.Length - 1); ValueChanged(); }
        foreach (char c in typed) { Text += c; ValueChanged(); }
    }
}

public class UIProgressBar : AutoSpriteControlBase
{
    private float value;

    public float Value { get { return value; } set { this.value = Mathf.Clamp01(value); } }
}

/// <summary>A scrolling list: items are made from prefabs under it; the scroll position runs from 0 to 1.</summary>
public class UIScrollList : MonoBehaviour
{
    private float scrollPosition;

    public float ScrollPosition { get { return scrollPosition; } set { scrollPosition = Mathf.Clamp01(value); } }

    public IUIObject CreateItem(GameObject prefab, string itemText)
    {
        var template = prefab.GetComponent<AutoSpriteControlBase>();
        var item = new GameObject(prefab.name);
        item.transform.SetParent(transform, false);
        var control = (AutoSpriteControlBase)item.AddComponent(template.GetType());
        control.scriptWithMethodToInvoke = template.scriptWithMethodToInvoke;
        control.methodToInvoke = template.methodToInvoke;
        control.Text = itemText;
        return control;
    }

    public IEnumerable<AutoSpriteControlBase> Items()
    {
        return gameObject.GetComponentsInChildren<AutoSpriteControlBase>(true).Where(c => c.transform.parent == transform);
    }

    public void ClearList(bool destroy)
    {
        foreach (AutoSpriteControlBase item in Items().ToArray()) Destroy(item.gameObject);
        scrollPosition = 0;
    }

    public void RepositionItems() { }
}
