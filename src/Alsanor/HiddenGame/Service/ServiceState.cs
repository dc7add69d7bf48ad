/*
 * Defines three service states; Idle is explicitly 0, the default value.
 */
using Alsanor.Services.Core.Data;

namespace Alsanor.HiddenGame.Service
{
  public enum ServiceState
  {
    Idle = 0,
    WaitingForServer,
    NewDataAvailable
  }
}
