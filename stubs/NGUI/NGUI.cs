// Replacement for the NGUI interface kit (not NGUI's code): the widgets, panels, tweens and helpers that
// the game and its host call, doing their work on the stand-in engine.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }
	public Color color = Color.white;
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;
	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget { }

public class UIPanel : MonoBehaviour
{
	// the size of the region the panel clips to; zero when it shows the whole screen
	public Vector2 clipSize;

	public void Refresh() { }

	public Vector2 GetViewSize()
	{
		if (clipSize != Vector2.zero)
			return clipSize;
		float height = UIRoot.list.Count > 0 ? UIRoot.list[0].manualHeight : Screen.height;
		return new Vector2(height * Screen.width / Screen.height, height);
	}
}

// one unit of the interface is a pixel of a screen manualHeight pixels high; the UI camera sees two world units
public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();
	public int manualHeight = 720;

	void Awake()
	{
		list.Add(this);
		transform.localScale = Vector3.one * (2f / manualHeight);
	}

	void OnDestroy() { list.Remove(this); }
}

public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> list = new List<UICamera>();
	public static Camera mainCamera { get { return list.Count > 0 ? list[0].GetComponent<Camera>() : null; } }
	void Awake() { list.Add(this); }
	void OnDestroy() { list.Remove(this); }
}

public class UIFont : MonoBehaviour
{
	public Font dynamicFont;
}

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool state;

	// onChange fires when the value changes
	public bool value
	{
		get { return state; }
		set
		{
			if (state == value)
				return;
			state = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : MonoBehaviour
{
	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float rawValue;

	// from 0 to 1, snapped to one of numberOfSteps values when there are more than one
	public float value
	{
		get { return numberOfSteps > 1 ? Mathf.Round(rawValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : rawValue; }
		set
		{
			float before = this.value;
			rawValue = Mathf.Clamp01(value);
			if (this.value != before)
				EventDelegate.Execute(onChange);
		}
	}
}

public class UIGrid : MonoBehaviour
{
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	// lays the active children out in the order they were added, maxPerLine to a row
	public void Reposition()
	{
		int index = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
				continue;
			int column = maxPerLine > 0 ? index % maxPerLine : index, row = maxPerLine > 0 ? index / maxPerLine : 0;
			child.localPosition = new Vector3(column * cellWidth, -row * cellHeight, 0f);
			index++;
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	Vector3 startPosition;
	void Awake() { startPosition = transform.localPosition; }
	// back to the start of its content
	public void ResetPosition() { transform.localPosition = startPosition; }
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnFinished();
	public OnFinished onFinished;

	// moves the scroll view above it so that the child stands where the view's centre was
	public void CenterOn(Transform target)
	{
		Transform view = transform;
		while (view != null && view.GetComponent<UIScrollView>() == null)
			view = view.parent;
		if (view == null || view.parent == null)
			return;
		view.localPosition -= view.parent.InverseTransformPoint(target.position) - view.parent.InverseTransformPoint(view.position);
		if (onFinished != null)
			onFinished();
	}
}

public class EventDelegate
{
	public delegate void Callback();
	readonly Callback callback;

	public EventDelegate(Callback call) { callback = call; }

	public void Execute()
	{
		if (callback != null)
			callback();
	}

	// two delegates are equal when their callbacks are
	public override bool Equals(object obj)
	{
		var other = obj as EventDelegate;
		return other != null && Equals(callback, other.callback);
	}

	public override int GetHashCode() { return callback == null ? 0 : callback.GetHashCode(); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		var del = new EventDelegate(callback);
		if (!list.Contains(del))
			list.Add(del);
		return del;
	}

	// a delegate that an earlier one removes is skipped; one that is added waits for the next time
	public static void Execute(List<EventDelegate> list)
	{
		foreach (var del in list.ToArray())
			if (list.Contains(del))
				del.Execute();
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop }
	public static UITweener current;
	public Style style;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float factor;

	void Update()
	{
		factor += duration > 0f ? Time.deltaTime / duration : 1f;
		if (style == Style.Loop && factor >= 1f)
			factor -= (int)factor;
		else if (factor >= 1f)
		{
			Sample(1f);
			enabled = false;
			UITweener before = current;
			current = this;
			EventDelegate.Execute(onFinished);
			current = before;
			return;
		}
		Sample(factor);
	}

	protected abstract void Sample(float factor);

	public void AddOnFinished(EventDelegate.Callback callback) { EventDelegate.Add(onFinished, callback); }
	public void RemoveOnFinished(EventDelegate del) { onFinished.Remove(del); }

	// (re)starts the object's tween of that type, to play once from where it stands
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.AddMissingComponent<T>();
		tween.duration = duration;
		tween.factor = 0f;
		tween.style = Style.Once;
		tween.enabled = true;
		return tween;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void Sample(float factor) { GetComponent<UIWidget>().alpha = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		tween.from = go.GetComponent<UIWidget>().alpha;
		tween.to = alpha;
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return tween;
	}
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = (GameObject)Object.Instantiate(prefab);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localEulerAngles = Vector3.zero;
		go.transform.localScale = Vector3.one;
		return go;
	}

	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }

	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}
}
