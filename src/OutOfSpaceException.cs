/*
 * Exception type for running out of space, offering the standard constructors, including the
 * protected serialization one; none adds behavior.
 */
using System;
using System.Runtime.Serialization;

public class OutOfSpaceException : Exception
{
	public OutOfSpaceException() : base()
	{
	}

	public OutOfSpaceException(string _Message) : base(_Message)
	{
	}

	public OutOfSpaceException(string _Message, Exception _Inner) : base(_Message, _Inner)
	{
	}

	protected OutOfSpaceException(SerializationInfo _Info, StreamingContext _Context) : base(_Info, _Context)
	{
	}
}
