// Plain stand-in for NGUI (the UI library): only the widgets and members that the game's scripts use.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	/// <summary>
	/// A plain field here, unlike NGUI, where color is a property that also marks the widget
	/// changed.
	/// </summary>
	public Color color = new Color (1, 1, 1);
}

public class UITexture : UIWidget {
	public Texture mainTexture;
}

public class UILabel : UIWidget {
	public string text;
}

// sets the alpha of the widget on its object every step
public class AnimatedAlpha : MonoBehaviour {
	public float alpha = 1;

	void Update () {
		UIWidget widget = GetComponent<UIWidget> ();
		if (widget != null) {
			widget.color.a = alpha;
		}
	}
}
