// Stand-in for Photon (Exit Games) client library: only the target of UIWelcome.cs's
// `using Hashtable = ExitGames.Client.Photon.Hashtable;`, so that the line compiles; nothing uses it.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
    }
}
