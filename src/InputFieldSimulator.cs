using UnityEngine;

public class InputFieldSimulator : MonoBehaviour
{
    public interface OnSubmitListener
    {
        void didSubmit();
    }

    public OnSubmitListener onSubmit;

    public void DismissChatView()
    {
    }

    public void DismissKeyBoard()
    {
    }
}
