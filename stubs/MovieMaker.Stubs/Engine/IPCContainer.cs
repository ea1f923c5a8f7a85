// Stand-in: what the native engine processes report to the program (hardware decoders, which servers are alive).
using MovieMaker.Common.Configs;

namespace MovieMaker.Communication.ITF
{
    public interface IPCContainer
    {
        /// <summary>The hardware decoders the engine found; filled when the engines start.</summary>
        HwaccelAbility DecodeAccelInfo { get; }

        /// <summary>Whether the engine server on that port is running.</summary>
        bool ExistServer(EPort port);
    }
}
