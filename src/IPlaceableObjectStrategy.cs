/*
 * Placement returns an IEnumerator, so it can run over several steps; the template is optional.
 */
using System.Collections;
using UnityEngine;

public interface IPlaceableObjectStrategy
{
    IEnumerator PlaceObject(GameObject currentObject, PlaceableObject plo, TemplateObject t = null);
}
