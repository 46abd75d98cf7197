// Stand-in for the LetterSpacing text effect (global namespace): holds the spacing set on it;
// text is not laid out here.
using UnityEngine;

public class LetterSpacing : MonoBehaviour
{
    /// <summary>Extra space between letters.</summary>
    public float spacing;
}
