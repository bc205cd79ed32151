/*
 * An exception type with the three usual constructors: no arguments, a message, or a message with
 * an inner exception.
 */
using System;

public class PedometerException : Exception
{
	public PedometerException()
	{
	}
	
	public PedometerException(string message) : base(message)
	{
	}
	
	public PedometerException(string message, Exception inner) : base(message, inner)
	{
	}
}
