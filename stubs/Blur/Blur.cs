// Stand-in for the Standard Assets "Blur" camera image effect (global namespace), which the Main
// Camera carries. src only switches it on and off through enabled; nothing is drawn.
using UnityEngine;

public class Blur : MonoBehaviour
{
}
