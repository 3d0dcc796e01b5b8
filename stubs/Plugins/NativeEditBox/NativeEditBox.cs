// Stand-in for UnityNativeEdit's NativeEditBox: on the phone a native text field laid over the InputField on
// the same object. Here its text is that InputField's text, and its visibility is only a flag.
using UnityEngine;
using UnityEngine.UI;

public class NativeEditBox : MonoBehaviour
{
    bool bVisible = true;

    public string text
    {
        get { return Field().text; }
        set { Field().text = value; }
    }

    public void SetVisible(bool bVisible)
    {
        this.bVisible = bVisible;
    }

    // The plugin requires an InputField beside it ([RequireComponent]); one is added if missing.
    InputField Field()
    {
        InputField input = GetComponent<InputField>();
        if (input == null)
        {
            input = gameObject.AddComponent<InputField>();
        }
        return input;
    }
}
