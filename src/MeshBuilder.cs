/*
 * Declares an empty class with no fields or methods.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class MeshBuilder { }
