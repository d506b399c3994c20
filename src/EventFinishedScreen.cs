/*
 * Plays the placing animation for a zero-based finishing position, then switches to the
 * EventFinished screen. Positions 0 to 2 have their own timelines and all others share one.
 */
using UnityEngine;

public class EventFinishedScreen : SceneSingleton<EventFinishedScreen> {

	public Timeline _1st;
	public Timeline _2nd;
	public Timeline _3rd;
	public Timeline _Other;

	public void Show (int pos)
	{
		if (pos == 0) {
			_1st.Play ();
		} else if (pos == 1) {
			_2nd.Play ();
		} else if (pos == 2) {
			_3rd.Play ();
		} else {
			_Other.Play();
		}

		UIScreenController.Instance.DoTransition ("EventFinished");
	}

}
