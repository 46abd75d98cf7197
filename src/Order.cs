/*
 * Empty serializable data class with no members of its own.
 */
using System;

[Serializable]
public class Order
{
}
