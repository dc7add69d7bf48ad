/*
 * Unity behaviour that exercises the error-tracking service. Start initialises the service layer
 * with a game id, authenticates, stores the error-tracking instance in et, registers a DummyData
 * object and adds two breadcrumbs; every later call goes through et, so Start must run first.
 * Pressing the Crash button runs the notify-error test, then the assertion test, then the
 * exception test.
 */
using UnityEngine;
using System.Collections.Generic;
using Alsanor.Services.ErrorTracking;
using System;
using System.Runtime.CompilerServices;

public class SbsErrorTrackingTest : MonoBehaviour
{
	const string sbsGameId = "YOUR_SBS_GAME_ID";
	SbsErrorTracking et;
	
	/// <summary>
	/// NoInlining keeps this method from being inlined, so it stays a frame of its own in captured
	/// stack traces.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	void Start()
	{
		Debug.Log( "CREATE ERROR TRACKING" );
		
		Alsanor.Services.SBS.Init( sbsGameId );
		
		Debug.Log( "AUTHENTICATE" );
		
		Alsanor.Services.SBS.Authentication.Authenticate( 60 );
		
		Debug.Log( "START ERROR TRACKING" );
		
		et = Alsanor.Services.SBS.ErrorTracking;
		
		Debug.Log( "REGISTER DATA" );
		
		et.RegisterObjectToSerialize( "DummyData", new DummyData() );
		
		AddBreadcrumbs();
	}
	
	void OnGUI()
	{
		GUIStyle labelStyle = GUI.skin.label;
		// The font size scales with screen width; a 1280-pixel-wide screen gives 32.
		int fontSize = Screen.width / 40;
		GUI.skin.button.fontSize = fontSize;
		GUI.skin.box.fontSize = fontSize;
		labelStyle.fontSize = fontSize;
		
		// The button's top-left corner sits at the screen centre, and it is a fifth of the width
		// wide and a tenth of the height tall.
		if( GUI.Button( new Rect( Screen.width / 2f, Screen.height / 2f, Screen.width / 5f, Screen.height / 10f ), "Crash" ) )
		{
			Debug.Log( "TEST NOTIFY ERROR" );
			TextNotifyError();
		
			Debug.Log( "TEST ASSERTION" );
			TestAssertion();
			
			Debug.Log( "TEST EXCEPTION HANDLING" );
			// TestExceptionHandling ends by throwing an uncaught NullReferenceException out of
			// OnGUI, so any step added after it in this block would not run.
			TestExceptionHandling();
		}
	}
	
	void PrintLine( string message )
	{
		et.Print( message );
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	void AddBreadcrumbs()
	{
		et.AddBreadcrumb( "Test Breadcrumb 1" );
		et.AddBreadcrumb( "Test Breadcrumb 2" );
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	void TestAssertion()
	{
		et.Assert( false, "Test assertion failed!" );
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	void TextNotifyError ()
	{
		PrintLine( "notify error without metadata" );
		Exception exception = new Exception( "notify error without metadata" );
		// With null metadata only the exception is reported; the second call attaches a new
		// DummyData as metadata.
		et.NotifyError( exception, null, SbsErrorTracking.LogSeverity.Warning );
		
		PrintLine( "notify error with metadata" );
		exception = new NullReferenceException( "notify error with metadata" );
		et.NotifyError( exception, new DummyData(), SbsErrorTracking.LogSeverity.Warning );
		
	}
	
	void TestExceptionHandling ()
	{
		PrintLine( "CatchIndexOutOfRangeException" );
		CatchIndexOutOfRangeException();
		
		PrintLine( "ThrowNullReferenceException" );
		ThrowNullReferenceException();
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	void ThrowNullReferenceException()
	{
		throw new NullReferenceException( "test" );
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	void TriggerNullReferenceException()
	{
		string nullString = null;
		// Calling Remove on a null reference makes the runtime raise NullReferenceException,
		// rather than an explicit throw.
		nullString.Remove( 0 );
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	void ThrowIndexOutOfRangeException()
	{
		throw new IndexOutOfRangeException( "test" );
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	void TriggerIndexOutOfRangeException()
	{
		string[] strings = new string[] { string.Empty };
		// Index 3 on a one-element array raises IndexOutOfRangeException.
		strings[ 3 ].ToString();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	void CatchIndexOutOfRangeException()
	{
		try
		{
			TriggerIndexOutOfRangeException();
		}
		catch(Exception exception)
		{
			// The exception is caught here and only printed through et, so it does not propagate
			// out of this test.
			PrintLine( "exception caught " + exception.ToString() );
		}
	}
}
