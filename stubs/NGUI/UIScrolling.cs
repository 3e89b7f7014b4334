// Stand-in for the NGUI UI toolkit: scrolling and layout (UIDraggablePanel, UIDragPanelContents, UIGrid, UICenterOnChild, UISpriteAnimation)
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A clipped panel whose contents scroll by moving the panel (clip area moves the other way). No dragging headless.</summary>
public class UIDraggablePanel : MonoBehaviour
{
	bool mSaved;
	Vector3 mStartPos;
	Vector4 mStartClip;

	void Awake() { Save(); }

	void Save()
	{
		if (mSaved) return;
		mSaved = true;
		mStartPos = transform.localPosition;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) mStartClip = p.clipRange;
	}

	/// <summary>Scrolls back to where the contents started.</summary>
	public void ResetPosition()
	{
		Save();
		transform.localPosition = mStartPos;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) p.clipRange = mStartClip;
	}

	/// <summary>Scrolls by offset (panel-local units): the panel moves, its clip area stays put on screen.</summary>
	internal void MoveRelative(Vector3 offset)
	{
		Save();
		transform.localPosition += offset;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null)
		{
			Vector4 c = p.clipRange;
			c.x -= offset.x;
			c.y -= offset.y;
			p.clipRange = c;
		}
	}
}

/// <summary>Marks an object whose drags scroll draggablePanel.</summary>
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}

/// <summary>Lays its active children out in a row (or rows of maxPerLine) of cellWidth x cellHeight.</summary>
public class UIGrid : MonoBehaviour
{
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;

	/// <summary>Project addition: the active children in layout order (by name when sorted).</summary>
	public List<GameObject> gridItems
	{
		get
		{
			List<GameObject> items = new List<GameObject>();
			Transform t = transform;
			for (int i = 0; i < t.childCount; ++i)
			{
				GameObject go = t.GetChild(i).gameObject;
				if (go.activeSelf) items.Add(go);
			}
			if (sorted) items.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
			return items;
		}
	}

	void Start() { Reposition(); }

	public void Reposition()
	{
		List<GameObject> items = gridItems;
		for (int i = 0; i < items.Count; ++i)
		{
			int x = maxPerLine > 0 ? i % maxPerLine : i;
			int y = maxPerLine > 0 ? i / maxPerLine : 0;
			Transform t = items[i].transform;
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
		}
	}
}

/// <summary>
/// Centres the draggable panel above on one of this object's children: on enable the child nearest the
/// centre, or the one given to CenterOnObject. Headless the move is instant; onCenterFinished(child)
/// follows on the next frame, as when the spring ends.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	/// <summary>Project addition: called with the centred object when centring ends.</summary>
	public Action<GameObject> onCenterFinished;
	GameObject mCentered;
	bool mPending;

	void OnEnable() { Recenter(); }

	void Recenter()
	{
		UIDraggablePanel dp = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (dp == null) return;
		Vector3 centre = ClipCentre(dp);
		GameObject best = null;
		float bestDist = float.MaxValue;
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform c = t.GetChild(i);
			if (!c.gameObject.activeSelf) continue;
			float d = (dp.transform.InverseTransformPoint(c.position) - centre).sqrMagnitude;
			if (d < bestDist) { bestDist = d; best = c.gameObject; }
		}
		if (best != null) CenterOnObject(best);
	}

	static Vector3 ClipCentre(UIDraggablePanel dp)
	{
		UIPanel p = dp.GetComponent<UIPanel>();
		return p != null ? new Vector3(p.clipRange.x, p.clipRange.y, 0f) : Vector3.zero;
	}

	/// <summary>Project addition: scrolls so go sits at the centre of the clip area.</summary>
	public void CenterOnObject(GameObject go)
	{
		if (go == null) return;
		UIDraggablePanel dp = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (dp != null)
		{
			Vector3 offset = ClipCentre(dp) - dp.transform.InverseTransformPoint(go.transform.position);
			offset.z = 0f;
			dp.MoveRelative(offset);
		}
		mCentered = go;
		mPending = true;
	}

	void Update()
	{
		if (!mPending) return;
		mPending = false;
		if (onCenterFinished != null && mCentered != null) onCenterFinished(mCentered);
	}
}

/// <summary>
/// Plays frameCount frames at framesPerSecond (no atlas headless, the sprite name stays). A play that
/// does not loop stops at the last frame and sends callOnDone to eventListener.
/// </summary>
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public int frameCount = 1;
	[SerializeField] bool mLoop = true;
	/// <summary>Project addition: receives callOnDone when a play ends.</summary>
	public GameObject eventListener;
	/// <summary>Project addition: method name sent to eventListener when a play ends.</summary>
	public string callOnDone;
	bool mActive = true;
	float mDelta;
	int mIndex;

	public bool loop { get { return mLoop; } set { mLoop = value; } }

	void Update()
	{
		if (!mActive || framesPerSecond <= 0 || frameCount <= 0) return;
		mDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		while (mActive && mDelta >= rate)
		{
			mDelta -= rate;
			if (++mIndex < frameCount) continue;
			if (mLoop) { mIndex = 0; continue; }
			mIndex = frameCount - 1;
			mActive = false;
			if (eventListener != null && !string.IsNullOrEmpty(callOnDone))
				eventListener.SendMessage(callOnDone, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>Starts the animation again from its first frame.</summary>
	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
	}
}
