/*
 * Keeps the name field within _MaxWidth of rendered text. It removes one trailing character per
 * frame while the text is too wide, so long pasted text shrinks over several frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class LimitNameInput : MonoBehaviour {

    private InputField _input;

    public float _MaxWidth = 155;

    void Awake ()
    {
        _input = GetComponent<InputField>();
    }
	
	// Update is called once per frame
	void Update () {

        if(_input.textComponent.preferredWidth > _MaxWidth)
        {
            _input.text = _input.text.Substring(0,_input.text.Length-1);
        }

    }
}
