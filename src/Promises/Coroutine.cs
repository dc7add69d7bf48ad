/*
 * Wraps a routine factory so each yielded value passes through, while any exception from creating
 * or advancing the routine is captured and rethrown later by returnValue.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Promises {
	public class Coroutine<T>  {
		private T _returnValue = default (T);
		private Exception _exception;

		public Coroutine () {
		}

		public T returnValue {
			get {
				if (_exception != null) {
					throw _exception;
				}
				return _returnValue;
			}
		}	

		public Coroutine coroutine;

		public IEnumerator WrapRoutine(Func<IEnumerator> routineFunc) {
			IEnumerator routine = null;
			try {
				routine = routineFunc ();
			} catch (Exception e) {
				_exception = e;
				yield break;
			}

			while (true) {
				try {
					if (!routine.MoveNext ()) {
						// When MoveNext returns false, the last Current is taken as the result; a
						// failed cast is captured like any other exception.
						_returnValue = (T)routine.Current;
						break;
					}
				} catch (Exception e) {
					_exception = e;
					break;
				}
				yield return routine.Current;
			}
		}
	}
}
