using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;

public class DevCargoBayController : MonoBehaviour
{
    public Transform[] workPositions;
    public Transform[] vehicleLoadPositions;
    public Transform vehicleExitPositions;
    public Transform[] vehicleEntryPositions;
}

[CustomEditor(typeof(DevCargoBayController))]
[CanEditMultipleObjects]
public class DevCargoBayPopulator : Editor
{
    public override void OnInspectorGUI()
    {        
        GUILayout.Label("Work Positions", EditorStyles.boldLabel);
        SerializedProperty commonNodeCount = serializedObject.FindProperty("workPositions");
        EditorGUILayout.PropertyField(commonNodeCount, true, null);

        GUILayout.Label("Vehicle Load Positions", EditorStyles.boldLabel);
        SerializedProperty secondaryNodeCount = serializedObject.FindProperty("vehicleLoadPositions");
        EditorGUILayout.PropertyField(secondaryNodeCount, true, null);

        GUILayout.Label("Vehicle Exit Position", EditorStyles.boldLabel);
        SerializedProperty departureNodeCount = serializedObject.FindProperty("vehicleExitPositions");
        EditorGUILayout.PropertyField(departureNodeCount, true, null);

        GUILayout.Label("Vehicle Entry Positions", EditorStyles.boldLabel);
        SerializedProperty arrivalNodeCount = serializedObject.FindProperty("vehicleEntryPositions");
        EditorGUILayout.PropertyField(arrivalNodeCount, true, null);

        serializedObject.ApplyModifiedProperties();
    }
}
#endif
