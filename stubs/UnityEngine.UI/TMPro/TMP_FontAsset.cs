// Stand-in for TextMesh Pro's TMP_FontAsset: a font asset, referenced and loaded by name only.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }
}
