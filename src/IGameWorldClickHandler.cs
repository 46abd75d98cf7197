/*
 * Lets the click system identify an object, check it still exists and is clickable, and fetch its
 * click data.
 */
using static Enums;
using UnityEngine;

public interface IGameWorldClickHandler
{
    string ReferenceID { get; }
    bool DoesGameObjectExist();
    bool CanClickOn(MouseClick mouseClick);
    GameWorldClickData GetGameWorldClickData();
    Vector3 FloorPosition { get; }
}
