// Small working replacement for the LeanTween plug-in: tweens of a GUI rect's size and position.
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeOutBounce }

public class LTRect
{
	public Rect rect;
	public LTRect(float x, float y, float width, float height) { rect = new Rect(x, y, width, height); }
}

/// <summary>Tweens advance each frame on a hidden object made on first use.</summary>
public class LeanTween : MonoBehaviour
{
	class Tween
	{
		public LTRect target;
		public bool size;
		public Vector2 from, to;
		public float time, passed;
		public LeanTweenType ease;
	}
	static readonly List<Tween> tweens = new List<Tween>();
	static LeanTween runner;

	public static void scale(LTRect ltRect, Vector2 to, float time, object[] optional)
	{
		Add(ltRect, true, new Vector2(ltRect.rect.width, ltRect.rect.height), to, time, optional);
	}
	public static void move(LTRect ltRect, Vector2 to, float time, object[] optional)
	{
		Add(ltRect, false, new Vector2(ltRect.rect.x, ltRect.rect.y), to, time, optional);
	}

	static void Add(LTRect target, bool size, Vector2 from, Vector2 to, float time, object[] optional)
	{
		if (runner == null)
		{
			tweens.Clear();
			runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
		}
		Tween tween = new Tween { target = target, size = size, from = from, to = to, time = time };
		for (int i = 0; i + 1 < optional.Length; i += 2)
			if ((string)optional[i] == "ease") tween.ease = (LeanTweenType)optional[i + 1];
		tweens.Add(tween);
	}

	void Update()
	{
		foreach (Tween t in tweens.ToArray())
		{
			t.passed += Time.deltaTime;
			float k = Ease(t.ease, Mathf.Clamp01(t.passed / t.time));
			Vector2 v = t.from + (t.to - t.from) * k;
			if (t.size) { t.target.rect.width = v.x; t.target.rect.height = v.y; }
			else { t.target.rect.x = v.x; t.target.rect.y = v.y; }
			if (t.passed >= t.time) tweens.Remove(t);
		}
	}

	static float Ease(LeanTweenType ease, float k)
	{
		if (ease != LeanTweenType.easeOutBounce) return k;
		if (k < 1f / 2.75f) return 7.5625f * k * k;
		if (k < 2f / 2.75f) { k -= 1.5f / 2.75f; return 7.5625f * k * k + 0.75f; }
		if (k < 2.5f / 2.75f) { k -= 2.25f / 2.75f; return 7.5625f * k * k + 0.9375f; }
		k -= 2.625f / 2.75f;
		return 7.5625f * k * k + 0.984375f;
	}
}
