namespace UnityEngine.UI { }
