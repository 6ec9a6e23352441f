/*
 * Holds a medium and a ConnectionTaskScheduler, runs each submitted request as a task on that
 * scheduler, and dispatches it by request type. Processing uses the medium and protocol carried in
 * each request, not the held medium. With a protocol, the protocol's parse methods handle framing
 * and validation. Without one, bytes are written to and read from the medium directly.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Mediums;
using IxvoNix.Connect.Models;

namespace IxvoNix.Connect.Server
{
	public class MediumTaskManager
	{
		private readonly ConnectionTaskScheduler _scheduler;
		private readonly IConnectionMedium _medium;

		/// <summary>
		/// Gets the medium.
		/// </summary>
		/// <value>The medium.</value>
		public IConnectionMedium ManagedMedium
		{
			get { return _medium; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MediumTaskManager"/> class.
		/// </summary>
		/// <param name="medium">The medium.</param>
		public MediumTaskManager(IConnectionMedium medium)
		{
			_medium = medium;
			_scheduler = new ConnectionTaskScheduler();
		}

		#region Task Generation and Submission

		internal Task<Result> Submit(Request request)
		{
			// The request travels as the task's state object; how tasks are ordered or run in
			// parallel is decided by ConnectionTaskScheduler.
			return Task.Factory.StartNew(RunConnectionOperation, request, CancellationToken.None, TaskCreationOptions.None, _scheduler);
		}
		#endregion

		#region Operation / Task Execution

		/// <summary>
		/// Executes the operation.
		/// </summary>
		/// <param name="request">The request.</param>
		private Result RunConnectionOperation(object request)
		{
			// The as-cast relies on Submit always passing a Request as the state.
			return ProcessRequest(request as Request);
		}
		#endregion

		#region Request Processing

		/// <summary>
		/// Processes the request.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <exception cref="System.ArgumentException"></exception>
		private Result ProcessRequest(Request request)
		{
			switch (request.Type)
			{
				case REQUEST_TYPE.READ:
					{
						return ProcessReadRequest(request);
					}
				case REQUEST_TYPE.WRITE:
					{
						return ProcessWriteRequest(request);
					}
				case REQUEST_TYPE.EXCHANGE:
					{
						return ProcessExchangeRequest(request);
					}
				default:
					// An unknown type throws ArgumentException inside the task, so it surfaces
					// when the returned task is awaited.
					throw new ArgumentException();
			}
		}

		private Result ProcessWriteRequest(Request request)
		{
			if (request.Protocol != null)
			{
				return request.Protocol.ParseOut(request.Frame, request.Medium);
			}
			else
			{
				// A raw write reports only Write's bool; ResponseType and Frame keep their
				// defaults.
				return new Result
				{
					Success = request.Medium.Write(request.Frame)
				};
			}
		}

		private Result ProcessExchangeRequest(Request request)
		{
			if (request.Protocol != null)
			{
				return request.Protocol.ParseExchange(request.Medium, request.Frame, request.TimeoutMultiplier);
			}
			// Without a protocol, the read runs even if the write failed; Success requires both a
			// successful write and non-null data.
			var wrote = request.Medium.Write(request.Frame);
			var data = request.Medium.Read();

			return new Result
			{
				Success = data != null && wrote,
				Frame = data,
				ResponseType = data != null ? RESPONSE_TYPE.RESPONSE_VALID : RESPONSE_TYPE.UNKNOWN
			};
		}

		private Result ProcessReadRequest(Request request)
		{
			if (request.Protocol != null)
			{
				return request.Protocol.ParseIn(request.Medium, request.TimeoutMultiplier);
			}
			
			var data = request.Medium.Read();

			// Unlike the exchange path, a raw read also fails on an empty array, though
			// ResponseType is still RESPONSE_VALID for any non-null array.
			return new Result
			{
				Success = (data != null && data.Length > 0),
				Frame = data,
				ResponseType = data != null ? RESPONSE_TYPE.RESPONSE_VALID : RESPONSE_TYPE.UNKNOWN
			};
		}
		#endregion Request Processing
	}
}
