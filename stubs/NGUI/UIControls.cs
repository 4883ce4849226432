// Working replacement of NGUI's controls (EventDelegate, UIButton, UIProgressBar, UISlider, UIInput, UICamera): the host clicks, sets values and ends drags; handlers run as in NGUI.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public void Execute()
	{
		if (mCallback != null) mCallback();
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		foreach (EventDelegate del in list)
			if (del.mCallback == callback) return del;
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].mCallback == callback)
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		return Add(list, callback);
	}

	// Runs every handler; one that removes itself from the list does not make the next one be skipped.
	public static void Execute(List<EventDelegate> list)
	{
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			del.Execute();
			if (i >= list.Count) break;
			if (list[i] != del) continue;
			i++;
		}
	}
}

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public GameObject tweenTarget;
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	protected State mState = State.Normal;
	bool mInitDone;
	Color mDefaultColor;

	// The normal-state colour of the target widget: setting it recolours the widget unless the button is disabled.
	public Color defaultColor
	{
		get { Init(); return mDefaultColor; }
		set { Init(); mDefaultColor = value; SetState(mState, true); }
	}

	public virtual void SetState(State state, bool instant)
	{
		Init();
		mState = state;
		UIWidget widget = TargetWidget();
		if (widget != null) widget.color = state == State.Disabled ? disabledColor : mDefaultColor;
	}

	UIWidget TargetWidget()
	{
		return (tweenTarget != null ? tweenTarget : gameObject).GetComponent<UIWidget>();
	}

	void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		UIWidget widget = TargetWidget();
		mDefaultColor = widget != null ? widget.color : new Color(1f, 1f, 1f, 1f);
	}
}

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public virtual bool isEnabled
	{
		get { return enabled && mState != State.Disabled; }
		set { if (isEnabled != value) SetState(value ? State.Normal : State.Disabled, false); }
	}

	// NGUI's click message (sent by UICamera; the host sends it with EngineHost.SendMessage or calls it).
	public void OnClick()
	{
		if (current != null || !isEnabled || !gameObject.activeInHierarchy) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

public class UIProgressBar : UIWidgetContainer
{
	public delegate void OnDragFinished();

	public static UIProgressBar current;

	public UIWidget backgroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public OnDragFinished onDragFinished;

	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			UIProgressBar previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}
}

public class UISlider : UIProgressBar
{
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue = "";

	// Setting the text shows it on the label and runs onChange when it changed.
	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (v == mValue) return;
			mValue = v;
			if (label != null) label.text = v;
			UIInput previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}
}

public class UICamera : MonoBehaviour
{
}
