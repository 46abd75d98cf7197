// Stand-in for the Bézier path creator package (namespace PathCreation): the component that
// carries a path.
using UnityEngine;

namespace PathCreation
{
    public class PathCreator : MonoBehaviour
    {
        public BezierPath bezierPath = new BezierPath();
    }
}
