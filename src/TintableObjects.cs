/*
 * Sets the colour of the UI Graphic on the same object. The Graphic is looked up on first use and
 * cached, and looked up again if it has been destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TintableObjects : MonoBehaviour {

    Graphic _widget;

    protected Graphic Widget
    {
        get
        {
            if (!_widget)
            {
                _widget = GetComponent<Graphic>();
            }

            return _widget;
        }
    }

    public void Tint(Color tint)
    {
        Widget.color = tint;
    }
}
