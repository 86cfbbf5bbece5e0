// Plain stand-in for the NGUI widgets the game uses (NGUI is a paid Unity package that cannot be had here).
using System;
using UnityEngine;

public class UILabel : MonoBehaviour { public string text = ""; }

public class UISprite : MonoBehaviour
{
	public string spriteName;
	public float fillAmount = 1f;
}

// value is kept in 0..1; onChange gets the value when a set changes it (like NGUI) and once at the slider's Start.
public class UISlider : MonoBehaviour
{
	[SerializeField] float mValue;
	public Action<float> onChange;
	public float value
	{
		get => mValue;
		set { float v = value < 0f ? 0f : value > 1f ? 1f : value; if (v == mValue) return; mValue = v; onChange?.Invoke(v); }
	}
	void Start() => onChange?.Invoke(mValue);
}

public class UIToggle : MonoBehaviour { public bool value; }

public class UIInput : MonoBehaviour { public string value = ""; }

public class UIAtlas : MonoBehaviour { }
