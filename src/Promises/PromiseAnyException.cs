/*
 * Exception with a fixed message reporting that every promise failed.
 */
using System;
using UnityEngine;
using Alsanor.Lambda.Data;
using Alsanor.Lambda;

namespace Promises {
	public class PromiseAnyException : Exception {
		public PromiseAnyException () : base ("All promises did fail!") {
		}
	}
}
