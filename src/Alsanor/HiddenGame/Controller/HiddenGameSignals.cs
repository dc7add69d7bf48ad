
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Controller
{
}
