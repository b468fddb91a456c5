using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills the ring Image it sits on up to the percentage in to, a little more each frame, so the
/// statistics rings grow when they are shown.
/// </summary>
public class LifeBar : MonoBehaviour
{
    public int to;
    private Image ring;

    void Awake()
    {
        ring = GetComponent<Image>();
        ring.fillAmount = 0;
    }

    void Update()
    {
        // A full ring takes one second to fill.
        ring.fillAmount = Mathf.Min(ring.fillAmount + Time.deltaTime, to / 100f);
    }
}
