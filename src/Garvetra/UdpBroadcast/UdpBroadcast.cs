/*
 * Sends datagrams to the broadcast address on one port. The address is read from the environment
 * variable GAME_BROADCAST_ADDRESS (default 255.255.255.255), so a host or a test can keep the
 * datagrams on this machine by setting it to 127.0.0.1.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace Garvetra.UdpBroadcast
{
    public class UdpBroadcast : IUdpBroadcast
    {
        public const string AddressSetting = "GAME_BROADCAST_ADDRESS";

        private readonly UdpClient client;
        private readonly IPEndPoint target;

        public UdpBroadcast(int port)
        {
            string address = Environment.GetEnvironmentVariable(AddressSetting);
            target = new IPEndPoint(string.IsNullOrEmpty(address) ? IPAddress.Broadcast : IPAddress.Parse(address), port);
            client = new UdpClient();
            client.EnableBroadcast = true;
        }

        public void Send(byte[] data)
        {
            try
            {
                client.Send(data, data.Length, target);
            }
            catch (SocketException e)
            {
                // A lost announcement is not an error for the sender; the next one may get through.
                Debug.LogWarningFormat("UdpBroadcast: could not send to {0}: {1}", target, e.Message);
            }
        }

        public void Dispose()
        {
            client.Close();
        }
    }
}
