/*
 * Registers fulfil, fail and progress callbacks with PromiseService and returns the same promise
 * so calls can chain.
 */
using UnityEngine;
using Promises;

public static class PromiseExtensions {
  public static Promise<T> QueueOnMainThread<T>(this Promise<T> promise, Promise<T>.Fulfilled onFulfilled, Promise<T>.Failed onFailed = null, Promise<T>.Progressed onProgressed = null) {
    PromiseService.AddPromise(promise, onFulfilled, onFailed, onProgressed);
    return promise;
  }
}
