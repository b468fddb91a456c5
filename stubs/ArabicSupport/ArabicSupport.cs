// Stand-in for the Arabic Support package and the project's Arabic text-fixing components
// (the namespace ArabicSupport, which src imports; ArabicText, FixArabicText, FixTextInput and
// FixGUITextCS in the global namespace, where src looks them up). Shaping Arabic text for
// display belongs to the renderer, so every text is left as it is.
using UnityEngine;

namespace ArabicSupport
{
}

/// <summary>Holds an Arabic text for display (src only declares fields of this type).</summary>
[AddComponentMenu("UI/ArabicText")]
public class ArabicText : MonoBehaviour
{
}

/// <summary>Reshapes the Text on its object for right-to-left display.</summary>
[AddComponentMenu("UI/FixArabicText")]
public class FixArabicText : MonoBehaviour
{
    public void ReshapeText()
    {
    }
}

/// <summary>Reshapes the text typed into the Text on its object.</summary>
[AddComponentMenu("UI/FixTextInput")]
public class FixTextInput : MonoBehaviour
{
    public void reshapeText()
    {
    }
}

/// <summary>Reshapes a GUI text; ResetValues makes it reshape its current text again.</summary>
[AddComponentMenu("UI/FixGUITextCS")]
public class FixGUITextCS : MonoBehaviour
{
    public void ResetValues()
    {
    }
}
