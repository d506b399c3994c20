using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the TimelineEffects among its children over its length, the latest end of their spans.
/// </summary>
public class Timeline : MonoBehaviour
{
	float _time;

	public bool isPlaying { get; private set; }

	float Length
	{
		get
		{
			float length = 0f;
			foreach (TimelineEffect effect in GetComponentsInChildren<TimelineEffect>(true))
			{
				length = System.Math.Max(length, effect.EndTime);
			}
			return length;
		}
	}

	/// <summary>
	/// Goes on from where it stands, or from the start when asked or once at the end.
	/// </summary>
	public void Play(bool fromStart = false)
	{
		if (fromStart || _time >= Length)
		{
			GotoTime(0f);
		}
		isPlaying = true;
	}

	/// <summary>
	/// Puts every effect in its state for that time, in time order.
	/// </summary>
	public void GotoTime(float time)
	{
		_time = time;
		List<GotoTimeHelper> helpers = new List<GotoTimeHelper>();
		foreach (TimelineEffect effect in GetComponentsInChildren<TimelineEffect>(true))
		{
			GotoTimeHelper helper = new GotoTimeHelper();
			helper.timelineEffect = effect;
			helper.deactivate = time < effect._StartTime || time > effect.EndTime;
			helper.time = time < effect._StartTime ? 0f : helper.deactivate ? effect.EndTime : effect._StartTime;
			helpers.Add(helper);
		}
		helpers.Sort();
		foreach (GotoTimeHelper helper in helpers)
		{
			helper.timelineEffect.gameObject.SetActive(!helper.deactivate);
		}
	}

	void Update()
	{
		if (!isPlaying)
		{
			return;
		}
		float time = System.Math.Min(_time + Time.deltaTime, Length);
		foreach (PauseTimeline pause in GetComponentsInChildren<PauseTimeline>(true))
		{
			if (!pause.dontPause && pause._StartTime > _time && pause._StartTime <= time)
			{
				time = pause._StartTime;
				isPlaying = false;
			}
		}
		GotoTime(time);
		if (time >= Length)
		{
			isPlaying = false;
		}
	}
}
