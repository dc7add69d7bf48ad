using System;
using System.Collections.Generic;
using Alsanor.Tracking.Tools;

namespace Alsanor.Tracking
{
	/// <summary>
	/// The urls waiting to be sent, oldest first, kept in a file of one url per line. Thread safe: the main thread
	/// enqueues while the sender thread peeks and dequeues. Beyond MAX_LENGTH the oldest urls are dropped.
	/// </summary>
	public class RequestQueue : IRequestQueue
	{
		public const int MAX_LENGTH = 1000;

		private readonly List<string> _urls = new List<string>();
		private string _path;

		public void Init(string path)
		{
			lock (_urls)
			{
				_path = path;
				_urls.Clear();
				try
				{
					if (Alsanor.Services.Utilities.RetryIO.FileExists(path))
					{
						// A url queued before a restart goes to the server HIDDEN_SERVER names now.
						_urls.AddRange(Array.ConvertAll(Alsanor.Services.Utilities.RetryIO.ReadAllText(path).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries),
							Alsanor.HiddenGame.Constants.SbsConstants.Server));
					}
				}
				catch (Exception ex)
				{
					Log.Warning("TRACKING QUEUE : COULD NOT READ " + path + " " + ex.Message);
				}
			}
		}

		public void Enqueue(string url)
		{
			lock (_urls)
			{
				_urls.Add(url);
				if (_urls.Count > MAX_LENGTH)
				{
					_urls.RemoveAt(0);
				}
			}
		}

		public bool Dequeue(string url)
		{
			lock (_urls)
			{
				return _urls.Remove(url);
			}
		}

		public string Peek()
		{
			lock (_urls)
			{
				return _urls.Count > 0 ? _urls[0] : null;
			}
		}

		public void Write()
		{
			string data;
			lock (_urls)
			{
				data = string.Join("\n", _urls.ToArray());
			}

			try
			{
				File.SafeWriteAllText(_path, data);
			}
			catch (Exception ex)
			{
				Log.Warning("TRACKING QUEUE : COULD NOT WRITE " + _path + " " + ex.Message);
			}
		}

		public void Clear()
		{
			lock (_urls)
			{
				_urls.Clear();
			}
			Write();
		}
	}
}
