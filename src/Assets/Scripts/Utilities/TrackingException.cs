/*
 * Custom exception type offering the standard message and inner-exception constructors.
 */
using UnityEngine;
using System;

public class TrackingException : Exception
{
    public TrackingException() { }
    public TrackingException(string message) : base(message) { }
    public TrackingException(string message, Exception inner) : base(message, inner) { }
}
