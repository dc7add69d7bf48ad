using Alsanor.HiddenGame.Model.Player.Setting;

using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Controller
{
}
