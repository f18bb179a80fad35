/*
 * Disposable UDP receiver that returns one payload and reports its sender's IP address through the
 * ref argument.
 */
using System;

namespace Garvetra.UdpListener
{
    public interface IUdpListener : IDisposable
    {
        byte[] Receive(ref string senderIpAddress);
    }
}
