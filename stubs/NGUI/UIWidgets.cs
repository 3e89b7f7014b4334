// Stand-in for the NGUI UI toolkit: widgets and panels (UIWidget, UILabel, UISprite, UISlicedSprite, UIFilledSprite, UITexture, UIPanel); headless, they keep their state only
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField] Color mColor = Color.white;
	[SerializeField] Texture mTexture;
	UIPanel mPanel;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; mColor = c; } }
	public virtual Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public Transform cachedTransform { get { return transform; } }
	public UIPanel panel
	{
		get { if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject); return mPanel; }
		set { mPanel = value; }
	}
	/// <summary>Size relative to the transform's scale; 1x1 for widgets without content.</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

	/// <summary>Headless estimate: x = widest line in font heights (half a height per character), y = line count.</summary>
	public override Vector2 relativeSize
	{
		get
		{
			string[] lines = mText.Split('\n');
			int widest = 0;
			foreach (string line in lines) widest = Math.Max(widest, line.Length);
			return new Vector2(Math.Max(1, widest) * 0.5f, lines.Length);
		}
	}
}

public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UISlicedSprite : UISprite { }

public class UIFilledSprite : UISprite
{
	[SerializeField] float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UITexture : UIWidget { }

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	[SerializeField] Vector4 mClipRange;

	/// <summary>Clip area: x, y = centre, z, w = size (in the panel's local space).</summary>
	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }

	/// <summary>Would rebuild the draw buffers; nothing to draw here.</summary>
	public void Refresh() { }
}
