using System;

namespace Promises
{
	/// <summary>
	/// A result that arrives later. It resolves once, by success, failure or cancellation; failure
	/// and cancellation carry a message, which may be null. Handlers added after it resolved run at
	/// once if they match the way it resolved.
	/// </summary>
	public abstract class Promise
	{
		public abstract bool IsResolved { get; }

		public abstract Promise OnSuccess(Action _Callback);

		public abstract Promise OnFail(Action<string> _Callback);

		public abstract Promise OnCancel(Action<string> _Callback);

		/// <summary>
		/// Runs after the success, fail or cancel handlers, whichever way the promise resolves.
		/// </summary>
		public abstract Promise OnResolved(Action _Callback);

		public Promise OnFail(Action _Callback)
		{
			return OnFail(_Error => _Callback());
		}

		public Promise OnCancel(Action _Callback)
		{
			return OnCancel(_Reason => _Callback());
		}

		/// <summary>
		/// Chains the promise the factory returns once this one succeeds; its outcome settles the
		/// returned promise. Fail and cancel from this promise skip the factory. If the factory
		/// throws, the returned promise fails with the message.
		/// </summary>
		public Deferred<TSuccess> Then<TSuccess>(Func<Promise<TSuccess>> _ThenPromiseFactory)
		{
			var then = new Deferred<TSuccess>();

			OnFail(s => then.Fail(s));

			OnCancel(s => then.Cancel(s));

			OnSuccess(() =>
			{
				try
				{
					var thenPromise = _ThenPromiseFactory();

					thenPromise.OnFail(s2 => then.Fail(s2));
					thenPromise.OnCancel(s2 => then.Cancel(s2));
					thenPromise.OnSuccess(then.Success);
				}
				catch (Exception e)
				{
					Print.Log(e.ToString());
					then.Fail(e.Message);
				}
			});

			return then;
		}
	}
}
