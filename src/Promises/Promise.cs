/*
 * Adds chaining to the abstract success promise. Each Then creates a new Deferred and passes this
 * promise's failure and cancellation on to it. On success, it runs the caller's step inside a try
 * block, so an exception fails the new promise with its message.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Promises
{
	public abstract class PromiseString : Promise
	{
	}

	/// <summary>
	/// Abstract success promise.
	/// </summary>
	/// <typeparam name='TSuccess'>
	/// Result of succesfull promise execution.
	/// </typeparam>
	public abstract class Promise<TSuccess> : Promise
	{

		public abstract Promise<TSuccess> OnSuccess(Action<TSuccess> _Callback);

		public abstract Promise<TSuccess> OnSuccess(IEnumerable<Action<TSuccess>> _Callbacks);

		public abstract Promise<TSuccess> OnResolved(IEnumerable<Action> _Callbacks);

		/// <summary>
		/// The resolver receives the success value and the new Deferred and must settle that
		/// Deferred itself. Otherwise the returned promise is never settled by this code.
		/// </summary>
		public Deferred Then(Action<TSuccess, Deferred> _Resolver)
		{
			var thenPromise = new Deferred();

			OnFail(s => thenPromise.Fail(s));

			OnCancel(s => thenPromise.Cancel(s));

			OnSuccess(s =>
			{
				try
				{
					_Resolver(s, thenPromise);
				}
				catch (Exception _e)
				{
					Print.Log( _e.ToString() );
					if (_e.Message != null)
					{
						thenPromise.Fail(_e.Message);
					}
					else
					{
						thenPromise.Fail();
					}
				}
			});

			return thenPromise;
		}

		/// <summary>
		/// The promise the factory returns is linked to the returned Deferred, so its success,
		/// failure or cancel becomes the outcome of the returned one.
		/// </summary>
		public Deferred<TSuccess2> Then<TSuccess2>(Func<TSuccess, Promise<TSuccess2>> _ThenPromiseFactory)
		{
			var then = new Deferred<TSuccess2>();

			OnFail(s => then.Fail(s));

			OnCancel(s => then.Cancel(s));

			OnSuccess(s =>
			{
				try
				{
					var thenPromise = _ThenPromiseFactory(s);

					thenPromise.OnFail(s2 => then.Fail(s2));
					thenPromise.OnCancel(s2 => then.Cancel(s2));
					thenPromise.OnSuccess(then.Success);
				}
			catch (Exception e)
				{
					Print.Log( e.ToString() );
					if (e.Message != null)
					{
						then.Fail(e.Message);
					}
					else
					{
						then.Fail();
					}
				}
			});
			
			return then;
		}
	}

	/// <summary>
	/// Default <see cref="Deferred{TSuccess}"/> implementation with <see cref="object"/> result of resolving.
	/// </summary>
	public class Deferred : Deferred<object>
	{}
}
