/*
 * Holds public float, string, id, Vector2 and Vector2-list fields plus two auto-properties, with
 * no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class WMG_X_Data_Provider : MonoBehaviour {
	public float dataField;
	public string labelField;
	public string idField;
	public Vector2 vec1;
	public Vector2 vec2;
	public Vector2 vec3;
	public List<Vector2> vector2List;

	public float TestProperty { set; get;  }

	public Vector2 TestPropertyWithFields { set; get; }
}
