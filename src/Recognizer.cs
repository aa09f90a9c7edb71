/*
 * Unity component that steps one SpeechKit session through State values, with the Success and
 * Failed callbacks given to Instantiate. StartRecognize starts SpeechKit and sets a deadline
 * MaxTime (5 seconds) ahead, and Update calls Stop once that deadline passes. Cancel acts only in
 * Initial, Recording or Procissing, and OnDisable calls it.
 */
using UnityEngine;
using System;


public class Recognizer : MonoBehaviour {

	public enum State
	{
		Idle,
		Prepare,
		Initial,
		Recording,
		Procissing,
		Stoping,
		Canceling,
	}

	public static Recognizer	Instantiate(Action<string> _Success, Action<string> _Failed)
	{
		var recognizer			= Utility.CreateObject<Recognizer>(null, "Recognizer");
		recognizer.Success		= _Success;
		recognizer.Failed		= _Failed;
		recognizer.Status		= State.Prepare;

		return	recognizer;
	}

	public void StartRecognize()
	{
		Status	 				= State.Initial;
		SpeechKit.start();
		RecTime					= Time.time + MaxTime;
	}

	public void Remove()
	{
		GameObject.Destroy(gameObject);
	}

	public Action<string>		Success	{	get;	private set;	}
	public Action<string>		Failed	{	get;	private set;	}

	public State				Status	{	get;	set;			}
	public float				RecTime	{	get;	private set;	}

	public float MaxTime
	{
		get
		{
			return 5f;
		}
	}

	public void Cancel()
	{
		if (Status == State.Initial || Status == State.Recording || Status == State.Procissing)
		{
			Status				= State.Canceling;
			SpeechKit.cancel();
		}
	}

	public void Stop()
	{
		if (Status == State.Recording)
		{
			Status				= State.Stoping;
			SpeechKit.stop();
		}
	}

	public void OnDisable()
	{
		Cancel();
	}

	public void Update()
	{
		// Before StartRecognize, RecTime is 0, so this calls Stop every frame, but Stop does
		// nothing unless Status is Recording.
		if (Time.time > RecTime)
		{
			Stop();
		}
	}
}
