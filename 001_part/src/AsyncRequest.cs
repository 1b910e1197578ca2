/*
 * Tracks the outcome of an asynchronous operation as flags. Done, Cancel and Failed each mark it
 * done and throw if it already was, while Reject records an error without marking it done. pending
 * is true only before either happens. The generic subclass carries a result value that is reset to
 * default on cancel or error.
 */
using System;

public class AsyncRequestBase<ErrorType> : ProcMessage
{
	public AsyncRequestBase ()
	{
		done = false;
		hasError = false;
	}

	public bool done { get; protected set; }

	public bool canceled { get; protected set; }

	public bool hasError { get; protected set; }

	public bool pending { get { return !done && !hasError; } }

	public ErrorType error { get; protected set; }

	public virtual void Done ()
	{
		if (done) {
			throw new InvalidOperationException ("AsyncRequest was already done ! Check your flow of execution.");
		}
		done = true;
	}

	public virtual void Cancel ()
	{
		Done ();
		canceled = true;
	}

	public virtual void Failed (ErrorType err)
	{
		Done ();
		Error (err);
	}

	/// <summary>
	/// Leaves done false but sets hasError, so pending turns false while a later Done or Failed is
	/// still allowed.
	/// </summary>
	public virtual void Reject (ErrorType err)
	{
		if (done) {
			throw new InvalidOperationException ("Rejected an AsyncRequest that was done ! Check your flow of execution.");
		}
		Error (err);
	}

	protected virtual void Error (ErrorType err)
	{
		hasError = true;
		error = err;
	}
}

public class AsyncRequest<ValueType, ErrorType> : AsyncRequestBase<ErrorType>
{
	public AsyncRequest ()
	{
		value = default(ValueType);
	}

	public AsyncRequest (ValueType obj)
	{
		value = obj;
	}

	public ValueType value { get; private set; }

	public void Done (ValueType obj)
	{
		Done ();
		value = obj;
	}

	public override void Cancel ()
	{
		base.Cancel ();
		value = default(ValueType);
	}

	protected override void Error (ErrorType err)
	{
		base.Error (err);
		value = default(ValueType);
	}
}
