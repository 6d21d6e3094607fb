// Stand-in for the renderer's depth-of-field image effect: it keeps its aperture.
using UnityEngine;

public class DepthOfField : MonoBehaviour
{
    public float aperture;
}
