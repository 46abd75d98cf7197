/*
 * Declares an empty singleton component with no fields or methods.
 */
using UnityEngine;

public class PassengerMonitorController : Singleton<PassengerMonitorController>
{

}
