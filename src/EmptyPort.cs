/*
 * A serializable class with no fields, methods or behaviour of its own.
 */
using System;

[Serializable]
public class EmptyPort
{
}
