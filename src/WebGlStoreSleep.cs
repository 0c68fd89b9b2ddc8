/*
 * Acts as a wall-clock wait for coroutines: MoveNext stays true until the end time, so a yielding
 * coroutine resumes only after that time. Stop moves the end time to now, ending the wait early.
 */
using System;
using System.Collections;

internal class WebGlStoreSleep : IEnumerator
{
	public WebGlStoreSleep(float delaySeconds)
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds((double)delaySeconds);
		_endDateTime = DateTime.Now + timeSpan;
	}

	public void StartDelay(float delaySeconds)
	{
		this._delaySeconds = delaySeconds;
		_endDateTime = DateTime.Now + TimeSpan.FromSeconds((double)delaySeconds);
	}

	public object Current { get; private set; }

	public bool MoveNext()
	{
		return DateTime.Now < this._endDateTime;
	}

	public void Reset()
	{
	}

	public void Stop()
	{
		if (!MoveNext())
		{
			return;
		}
		_endDateTime = DateTime.Now;
	}
	private float _delaySeconds;

	private DateTime _endDateTime;
}
