/*
 * Disposable sender that broadcasts raw byte payloads over UDP.
 */
using System;

namespace Garvetra.UdpBroadcast
{
    public interface IUdpBroadcast : IDisposable
    {
        void Send(byte[] data);
    }
}
