using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A Class for Generic Action storage
/// </summary>
public class ActionOrder
{
    public IEnumerator coroutineAction = default;
    public Action directAction = default;
}

/// <summary>
/// A Class for Generic Action Storage, that utilizes the Job Schedule Delegate to Add Delay
/// </summary>
public class AdvancedActionOrder
{
    public IEnumerator<float> coroutineAction = default;
    public Action directAction = default;
}

/// <summary>
/// A Class for Generic Action Storage, for Passenger Actions, that utilizes the Job Schedule Delegate to Add Delay
/// </summary>
public class PassengerActionOrder : AdvancedActionOrder, IComparable<PassengerActionOrder>
{
    public Enums.PassengerAction passengerAction;

    /// <summary>
    /// Equal actions give 0 and anything else gives -1, so this tells matches apart but does not
    /// give a consistent sort order.
    /// </summary>
    public int CompareTo(PassengerActionOrder other)
    {
        if (other.passengerAction == this.passengerAction)
            return 0;
        return -1;
    }
}

/// <summary>
/// A Class for Generic Action Storage, for Employee Actions, that utilizes the Job Schedule Delegate to Add Delay
/// </summary>
public class EmployeeActionOrder : AdvancedActionOrder, IComparable<EmployeeActionOrder>
{
    public Enums.EmployeeAction employeeAction;

    /// <summary>
    /// Same rule as the passenger version: 0 on an equal action, otherwise -1.
    /// </summary>
    public int CompareTo(EmployeeActionOrder other)
    {
        if (other.employeeAction == this.employeeAction)
            return 0;
        return -1;
    }
}
