// Stand-in for the NGUI user-interface plug-in's widgets: UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIRoot.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
		public void Set(float relative, float absolute) { this.relative = relative; this.absolute = (int)System.Math.Floor(absolute + 0.5f); }
	}
	public AnchorPoint leftAnchor = new AnchorPoint(), rightAnchor = new AnchorPoint(), topAnchor = new AnchorPoint(), bottomAnchor = new AnchorPoint();
	public virtual float alpha { get; set; } = 1f;
	public UIPanel panel => GetComponentInParent<UIPanel>();
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public Color color = Color.white;
	public int width = 100, height = 100, depth;
	public Pivot pivot = Pivot.Center;
	public float pivotOffset;

	public override float alpha { get => color.a; set => color.a = value; }
	public Vector2 localSize => new Vector2(width, height);
	/// <summary>
	/// An empty body here, while NGUI's widgets snap to whole pixels in this method, and its
	/// sprites and textures also take their art's size.
	/// </summary>
	public virtual void MakePixelPerfect() { }
	public void SetDimensions(int w, int h) { width = w; height = h; }
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;
	public Color effectColor = Color.black;
	public int spacingX;
	public UIFont bitmapFont;
	/// <summary>Sizes the label to its text: the longest line by the lines, in font-size cells.</summary>
	public void AssumeNaturalSize()
	{
		string[] lines = text.Split('\n');
		int longest = 0;
		foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
		SetDimensions(longest * fontSize, lines.Length * fontSize);
	}
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	public UIAtlas atlas;
	public float fillAmount = 1f;
	public int spriteIndex;
	/// <summary>
	/// Reads the atlas's own material and ignores its replacement, while NGUI's sprite reads the
	/// atlas's spriteMaterial, which follows the replacement.
	/// </summary>
	public Material material => atlas != null ? atlas.material : null;
	// the art is blank: an atlas that lists no sprite of that name holds it blank
	public UISpriteData GetAtlasSprite() => atlas != null ? atlas.spriteList.Find(s => s.name == spriteName) ?? new UISpriteData { name = spriteName } : null;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
}

public class UIPanel : UIRect
{
	public int depth;
	public int basePriority;
	public Vector4 baseClipRegion;
	public float width => baseClipRegion.z;
	public float height => baseClipRegion.w;
	public override float alpha { get; set; } = 1f;
	public void Refresh() { }
	public int startingRenderQueue = 3000;
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 1136;
	/// <summary>
	/// Fixed at 1, while NGUI works this out from the screen height and the root's settings.
	/// </summary>
	public float pixelSizeAdjustment => 1f;
}

public class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement;
	public Material material;
	public System.Collections.Generic.List<UISpriteData> spriteList = new System.Collections.Generic.List<UISpriteData>();
	public Material spriteMaterial
	{
		get => replacement != null ? replacement.spriteMaterial : material;
		set { if (replacement != null) replacement.spriteMaterial = value; else material = value; }
	}
}
public class UISpriteData { public string name; public int x, y, width, height; }
public class UISpriteAnimation : MonoBehaviour { public void Reset() { } }

public class UIFont : MonoBehaviour { }
