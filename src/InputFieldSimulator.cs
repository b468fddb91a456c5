using UnityEngine;

/// <summary>
/// Stands in for a text field on top of the native keyboard that androidInputReshaper, on the
/// same object, drives: when the keyboard's done is pressed it tells onSubmit.
/// </summary>
public class InputFieldSimulator : MonoBehaviour
{
    public interface OnSubmitListener
    {
        void didSubmit();
    }

    public OnSubmitListener onSubmit;
    private androidInputReshaper keyboard;

    void Start()
    {
        keyboard = GetComponent<androidInputReshaper>();
    }

    void Update()
    {
        // doneIsPressed stays up after done until the keyboard is opened again, so it is taken
        // down once reported and each done submits once.
        if (keyboard.doneIsPressed)
        {
            keyboard.doneIsPressed = false;
            if (onSubmit != null)
            {
                onSubmit.didSubmit();
            }
        }
    }

    public void DismissChatView()
    {
        DismissKeyBoard();
        androidInputReshaper.inputString = string.Empty;
    }

    public void DismissKeyBoard()
    {
        keyboard.DismissInputFocus();
    }
}
