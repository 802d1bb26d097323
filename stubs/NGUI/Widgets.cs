// Stand-in for NGUI (widgets): plain values, no drawing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public float alpha = 1f;
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UILabel : UIWidget
{
	const float charSize = 20f; // rough glyph size for printedSize

	public string text = "";

	/// <summary>A rough estimate: the longest line times a glyph width, the line count times a glyph height.</summary>
	public Vector2 printedSize
	{
		get
		{
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines) if (line.Length > longest) longest = line.Length;
			return new Vector2 { x = longest * charSize, y = lines.Length * charSize };
		}
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : MonoBehaviour
{
}

public class UIRoot : MonoBehaviour
{
	public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public bool fitWidth;
	public bool fitHeight = true;
}

public class UIButton : MonoBehaviour
{
}

public class UIToggle : MonoBehaviour
{
	public bool value;

	public void Set(bool state) { value = state; }
}

public class UIProgressBar : MonoBehaviour
{
	public float value;
}
