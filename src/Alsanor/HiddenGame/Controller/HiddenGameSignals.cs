using Alsanor.HiddenGame.Model.HOGame.Logic;

using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Controller
{
}
