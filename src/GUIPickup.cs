/*
 * Tracks a timed pickup notice for an item, sliding curOffsetX toward XOffset during the first
 * scrollTime seconds and back to zero during the last.
 */
using UnityEngine;

public class GUIPickup {
	public Item item;
	public string message = string.Empty;
	public float endTime;
	private float startTime;
	public float XOffset = -266f;
	private float scrollTime = .2f;
	public float curOffsetX = 0f;

	public GUIPickup(Item i, float duration, string msg, float xOff=-266f, float scroll=.2f) {
		item = i;
		endTime = Time.time + duration;
		startTime = Time.time;
		message = msg;
		XOffset = xOff;
		scrollTime = scroll;
	}

	public bool CheckTime() {
		return Time.time > endTime;
	}

	public void Update() {
		if (Time.time < startTime + scrollTime) {
			float pct = Time.time - startTime;
			curOffsetX = Mathf.Lerp(curOffsetX, XOffset, pct/scrollTime);
		}
		// The slide-out window opens scrollTime before endTime. With duration 3 and scroll .2, it
		// runs from 2.8s to 3s.
		if (Time.time > endTime-scrollTime) {
			float pct = Time.time - (endTime-scrollTime);
			curOffsetX = Mathf.Lerp(curOffsetX, 0f, pct/scrollTime);
		}
	}
}
