// Stand-ins for namespaces that src/ names only in a using directive (KinematicCharacterController,
// MonoMod.Cil, R2API.Utils, RoR2.Networking, RoR2.ContentManagement): one empty type each, so that
// the using compiles.
namespace KinematicCharacterController
{
    public class KinematicCharacterMotor
    {
    }
}

namespace MonoMod.Cil
{
    public class ILContext
    {
    }
}

namespace R2API.Utils
{
    public class CommandHelper
    {
    }
}

namespace RoR2.Networking
{
    public class NetworkManagerSystem
    {
    }
}

namespace RoR2.ContentManagement
{
    public class ContentPack
    {
    }
}
