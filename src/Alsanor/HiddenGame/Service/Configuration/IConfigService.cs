/*
 * Config lifecycle calls: Init, FetchConfigs with a force flag, and ApplyUpdatedConfigs. It also
 * reports whether a forced update is needed and gives A/B test tracking data.
 */
using System;
using Alsanor.Services.ConfigService.ABTesting;

namespace Alsanor.HiddenGame.Service.Configuration
{
	public interface IConfigService
	{
		bool HasToForceUpdate { get; }

		String AbTestTrackingData { get; }

		void Init();

		void FetchConfigs(bool forceFetch);

		void ApplyUpdatedConfigs();
	}
}
