/*
 * One shared Random; Next returns 0 through maxValue minus one.
 */
using System;

public static class RandomHelper {
	public static Random r = new Random ();

	static RandomHelper() {}

	public static int Next(int maxValue) {
		return r.Next (maxValue);
	}
}
